/*
 * Polls a Gmail inbox over IMAP in a background task, lists each newly arrived message in a grid
 * and relays messages between one fixed client address and one fixed supplier address after a
 * language-model review. The constructor builds the grid and starts IniciarMonitoramentoEmail,
 * which fetches each new message by index, logs it as JSON and adds a row through Invoke. A client
 * message gets an ethics prompt and possibly a reply; when approved, a product-family prompt
 * follows, and each item it returns becomes a quote request mailed to the supplier. A supplier
 * message gets an ethics prompt and possibly a reply; when approved, a rewritten version is mailed
 * to the client. Ethics and rewrite answers are parsed into ProcessedMessage, the family answer
 * into a JObject, and each outgoing mail goes through EncaminharEmailAsync over SMTP; on load the
 * caption is set for the current language.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit.Security;
using MimeKit;
using MailKit;
using System.Net.Mail;
using System.Net;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Text.Json.Serialization;
using LANLENOR.Class;
using Newtonsoft.Json.Linq;
using System.IO;
using FontAwesome.Sharp;
using System.Net.Http;
using System.Net.Http.Headers;







namespace LANLENOR.Visual._1_testevalidacao
{
    public partial class formTeste_2 : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Grid that receives one row per fetched message; it is created on the UI thread in the
        /// constructor, so the background loop reaches it only through Invoke.
        /// </summary>
        DataGridView dgvDatos;

        /// <summary>
        /// Builds the grid in code, then starts the inbox loop on a thread-pool thread and returns
        /// at once; the returned task is discarded, so nothing observes its completion or a fault.
        /// </summary>
        public formTeste_2()
        {
            InitializeComponent();

            // Dock Fill stretches the grid over the form's remaining client area and resizes it
            // with the window.
            dgvDatos = new DataGridView();
            dgvDatos.Dock = DockStyle.Fill;
            Controls.Add(dgvDatos);

            // Seven columns, filled positionally by the Rows.Add call in the loop: sender,
            // subject, send date, Message-Id, In-Reply-To, References joined with commas and first
            // recipient address. Adding or reordering a column requires changing that Rows.Add
            // call in the same order, otherwise values land under the wrong header.
            dgvDatos.ColumnCount = 7;
            dgvDatos.Columns[0].Name = "Remetente";
            dgvDatos.Columns[1].Name = "Assunto";
            dgvDatos.Columns[2].Name = "Data de Envio";
            dgvDatos.Columns[3].Name = "ID da Mensagem";
            dgvDatos.Columns[4].Name = "In Reply To";
            dgvDatos.Columns[5].Name = "Referências";
            dgvDatos.Columns[6].Name = "E-mail do Destinatário";

            // Fill divides the grid width among the seven columns instead of sizing them to
            // content, so long values such as References are cut to their share rather than adding
            // horizontal scrolling.
            dgvDatos.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            // Chama o método IniciarMonitoramentoEmail de forma assíncrona
            _ = Task.Run(() => IniciarMonitoramentoEmail());


        }


        /// <summary>
        /// Loops without an exit condition: each pass of the outer loop opens a fresh IMAP session,
        /// takes the inbox size as the baseline and then polls every 30 seconds, handling each
        /// message whose index lies at or beyond the baseline. An exception that escapes the
        /// per-message branches ends the session; after 10 seconds a new session starts with a new
        /// baseline, so messages that arrived in between are not picked up.
        /// </summary>
        private async Task IniciarMonitoramentoEmail()
        {
            // Routing depends on exact, case-sensitive string equality between the first From
            // address and these two values; a sender written with different capitals, or any third
            // address, is shown in the grid and logged but goes through neither branch.
            string clienteEmail = "cliente@mail.example";
            string fornecedorEmail = "fornecedor@mail.example";

            // Credentials are read once when the task starts and reused for every reconnect, so
            // changing these globals later has no effect on this running task.
            string? email = gv.GlobalVariables.g_ScaEmailGestorAuxiliar;
            string? senha = gv.GlobalVariables.g_ScaSenhaEmailGestorAuxiliar;

            // Outer retry loop: the using block disposes the IMAP client at the end of each pass,
            // whether the pass ended by a disconnect or by an exception.
            while (true)
            {
                using (var client = new ImapClient())
                {
                    try
                    {
                        // Port 993 with useSsl true opens TLS at connect time rather than
                        // upgrading the connection with STARTTLS.
                        await client.ConnectAsync("imap.gmail.com", 993, true);
                        await client.AuthenticateAsync(email, senha);

                        var inbox = client.Inbox;
                        // Read-write access is requested; the loop below only reads counts and
                        // messages from the folder.
                        await inbox.OpenAsync(FolderAccess.ReadWrite);

                        Console.WriteLine("Aguardando novos e-mails...");

                        // Baseline: messages already in the inbox at connect time are treated as
                        // handled. With 40 messages present, indices 0 to 39 are skipped and the
                        // first message processed will be the one at index 40.
                        int ultimoEmailCount = inbox.Count;

                        // Inner polling loop; it ends when the connection drops, and an error
                        // thrown anywhere in it leaves through the outer catch, which also ends
                        // the session.
                        while (client.IsConnected)
                        {
                            await Task.Delay(30000); // Verifica a cada 30 segundos
                            // The server is asked for the message count each cycle and the
                            // comparisons below read the result through inbox.Count. The 30-second
                            // delay comes first, so the earliest detection is 30 seconds after
                            // connecting.
                            await inbox.StatusAsync(StatusItems.Count);
                            // E-mails apagados ou movidos para fora da caixa baixam a contagem; os novos contam a partir dela
                            if (inbox.Count < ultimoEmailCount)
                            {
                                ultimoEmailCount = inbox.Count;
                            }

                            // IMAP message indices are zero-based, so the baseline itself is the
                            // index of the oldest unprocessed message. Example: baseline 40 and
                            // Count 42 fetch index 40, then index 41 after the increment at the
                            // end of the body, and the loop stops when the baseline reaches 42.
                            while (inbox.Count > ultimoEmailCount) // cada e-mail chegado desde o último processado, do mais antigo ao mais novo
                            {
                                Console.WriteLine("Novo e-mail detectado!");

                                // Obter o próximo e-mail novo
                                var message = await inbox.GetMessageAsync(ultimoEmailCount);

                                // Extrair os remetentes e destinatários
                                string? fromAddress = message.From.Mailboxes.FirstOrDefault()?.Address;
                                // Each ?. chain yields null when its address list is empty, so a
                                // message without a From or To header gives nulls here instead of
                                // throwing.
                                string? fromName = message.From.Mailboxes.FirstOrDefault()?.Name;
                                // Only the first To mailbox is kept, here and in the grid; further
                                // recipients of a multi-recipient message are not recorded.
                                string? toAddress = message.To.Mailboxes.FirstOrDefault()?.Address;
                                string? toName = message.To.Mailboxes.FirstOrDefault()?.Name;
                                string? subject = message.Subject;
                                string? textBody = message.TextBody;
                                string? htmlBody = message.HtmlBody;
                                // Date comes from the Date header as a DateTimeOffset; the grid
                                // later shows it with the machine's default ToString format,
                                // offset included.
                                DateTimeOffset sentDate = message.Date;
                                string? messageId = message.MessageId;
                                // Priority is the MimeKit enum converted to its member name, so
                                // the JSON carries text such as Normal or Urgent rather than a
                                // number.
                                string? priority = message.Priority.ToString();
                                var headers = message.Headers;
                                // Select is deferred: the projection runs only when JsonSerializer
                                // enumerates it below. FileName and Size come from the
                                // Content-Disposition header and are null when that header or its
                                // parameter is absent.
                                var attachments = message.Attachments.Select(a => new
                                {
                                    FileName = a.ContentDisposition?.FileName,
                                    Size = a.ContentDisposition?.Size
                                });
                                // First Reply-To address, or null when the header is missing.
                                string? replyToAddress = message.ReplyTo.Mailboxes.FirstOrDefault()?.Address;
                                // Cc and Bcc keep every address, unlike From and To; an absent
                                // header gives an empty list, serialized as [].
                                var ccAddresses = message.Cc.Mailboxes.Select(m => m.Address).ToList();
                                var bccAddresses = message.Bcc.Mailboxes.Select(m => m.Address).ToList();
                                string? inReplyTo = message.InReplyTo;
                                // Holds the message ids of the References header; it is printed
                                // through its own ToString and joined with commas for the grid.
                                var references = message.References;


                                // Extrair headers adicionais
                                var userAgent = message.Headers["User-Agent"];
                                // Extra headers looked up by name; their values are only logged
                                // and play no part in routing.
                                var sensitivity = message.Headers["Sensitivity"];

                                // Criar um objeto para serializar
                                var emailInfo = new
                                {
                                    fromAddress,
                                    fromName,
                                    toAddress,
                                    toName,
                                    subject,
                                    textBody,
                                    sentDate,
                                    messageId,
                                    priority,
                                    attachments,
                                    replyToAddress,
                                    ccAddresses,
                                    bccAddresses,
                                    inReplyTo,
                                    references,
                                    userAgent,
                                    sensitivity
                                };

                                // Serializar o objeto para JSON
                                var options = new JsonSerializerOptions { WriteIndented = true };
                                // Indented output only affects the console log, since the JSON is
                                // used for nothing else; textBody is included in full, so long
                                // messages produce long log entries.
                                string json = JsonSerializer.Serialize(emailInfo, options);

                                // Imprimir informações do e-mail
                                Console.WriteLine("------------------------------|EMAIL RECEBIDO BRUTO|");
                                // Printing these three apart from the JSON puts the threading
                                // headers on their own lines in the console.
                                Console.WriteLine($"Message Id: {messageId}");
                                Console.WriteLine($"In Reply To: {inReplyTo}");
                                Console.WriteLine($"References: {references}");

                                Console.WriteLine("Email recebido: " + json);
                                Console.WriteLine("------------------------------|END|");

                                // Adiciona uma nova linha no DataGridView com os dados do e-mail
                                this.Invoke(new System.Action(() =>
                                {
                                    // Invoke runs the lambda on the UI thread that owns the grid
                                    // and blocks the background loop until the row is added;
                                    // calling Rows.Add directly from this thread would raise a
                                    // cross-thread exception under the debugger. Values follow
                                    // column order; From.ToString gives the whole From list with
                                    // display names, unlike the first-address fields above.
                                    dgvDatos.Rows.Add(
                                        message.From.ToString(),
                                        message.Subject,
                                        message.Date.ToString(),
                                        message.MessageId,
                                        message.InReplyTo,
                                        string.Join(", ", message.References),
                                        message.To.Mailboxes.FirstOrDefault()?.Address   // Adicionando o e-mail do Destinatário
                                    );
                                }));


                                // Verifica se o e-mail contém material em anexo
                                if (EmailTemAnexo(message))
                                {
                                    // Both outcomes print the same framing lines; only the middle
                                    // line differs, and the result does not change how the message
                                    // is routed.
                                    Console.WriteLine("------------------------------|MATERIAL EM ANEXO AO CORREO|");
                                    Console.WriteLine("O e-mail contém material adjunto.");
                                    Console.WriteLine("------------------------------|END|");
                                }
                                else
                                {
                                    Console.WriteLine("------------------------------|MATERIAL EM ANEXO AO CORREO|");
                                    Console.WriteLine("O e-mail não contém material adjunto.");
                                    Console.WriteLine("------------------------------|END|");

                                }



                                // Processar o e-mail com o ChatGPT
                                var processedMessageCliente = "";
                                // These five hold raw model answers; being declared inside the
                                // loop, each message starts with all of them empty.
                                var processedMessageClienteParaFornecedor = "";
                                var processedMessageFornecedor = "";
                                var processedMessageFornecedorParaCliente = "";
                                var processedMessageFamiliaFornecedor = "";

                                // verifica se o email do cliente e encaminha para verificação etica, CLIENTE PARA CLIENTE
                                if (fromAddress == clienteEmail)
                                {
                                    // Everything in the client branch shares one try, so a failure
                                    // at any stage (model call, parsing, file read or sending)
                                    // skips the remaining stages for this message only; the catch
                                    // blocks log and fall through, so the counter still advances
                                    // and the message is not retried.
                                    try
                                    {
                                        // ETAPA 1 - VALIDAÇÃO ETICA //
                                        processedMessageCliente = await ProcessarEmailComChatGPTClienteParaCliente(message);

                                        // The raw answer is logged before parsing so the text is
                                        // visible even when the deserialization below throws.
                                        Console.WriteLine("------------------------------|JSON RECEBIDO CLIENTE|");
                                        Console.WriteLine("Resposta da API: " + processedMessageCliente);
                                        Console.WriteLine("------------------------------|END|");

                                        // The answer must be a bare JSON object: there is no
                                        // cleanup here as in the family stage, so an answer
                                        // wrapped in a code fence raises JsonException, caught
                                        // below. System.Text.Json matches the JsonPropertyName
                                        // keys case-sensitively by default, and keys absent from
                                        // the answer leave the properties null.
                                        var processedMessageObj = System.Text.Json.JsonSerializer.Deserialize<ProcessedMessage>(processedMessageCliente);
                                        // Only the four Cliente-suffixed properties are read here,
                                        // matching the keys
                                        // ProcessarEmailComChatGPTClienteParaCliente asks the
                                        // model to produce.
                                        var _responseCliente = processedMessageObj.ResponseCliente;
                                        var _warningNoteCliente = processedMessageObj.WarningNoteCliente;
                                        var _emailResponseCliente = processedMessageObj.EmailResponseCliente;
                                        var _contactIntentionCliente = processedMessageObj.ContactIntentionCliente;

                                        // Below, a non-empty email_responseCliente triggers a
                                        // reply to the client, and stage two additionally requires
                                        // responseCliente to equal yes; the comparison is ordinal
                                        // and case-sensitive, so Yes, YES or sí stop the flow
                                        // after the reply.
                                        Console.WriteLine("------------------------------|EXTRACAO DO JSON CLIENTE|");
                                        Console.WriteLine($"Response: {_responseCliente}");
                                        Console.WriteLine($"Warning Note: {_warningNoteCliente}");
                                        Console.WriteLine($"Email Response: {_emailResponseCliente}");
                                        Console.WriteLine($"Contact Intention: {_contactIntentionCliente}");
                                        Console.WriteLine("------------------------------|END|");

                                        // Verifica se o valor de _emailResponseCliente não está em branco
                                        if (_emailResponseCliente != "")
                                        {
                                            // Encaminha a RE VALIDAÇÃO pro Cliente //
                                            await EncaminharEmailAsync(_emailResponseCliente, clienteEmail, subject);
                                        }

                                        // Verifica se o valor de _emailResponseCliente não está em branco e se a conduta foi aprovada
                                        if (_emailResponseCliente != "" && _responseCliente == "yes")
                                        {
                                            // ETAPA 2 - MAPEAMETO DE FAMILIAS
                                            // Processar os produtos e suas quantidades, além de retornar os emails
                                            processedMessageFamiliaFornecedor = await ProcessarEmailComChatGPTFamiliaFornecedor(message);

                                            // The raw family answer is logged before any cleanup,
                                            // so the log shows exactly what the model returned.
                                            Console.WriteLine("------------------------------|JSON RECEBIDO - LISTA DE EMAILS (FAMILIAS)|");
                                            Console.WriteLine("Resposta da API: " + processedMessageFamiliaFornecedor);
                                            Console.WriteLine("------------------------------|END|");

                                            // 1. Remover marcações de horário e de código da resposta
                                            string cleanedFamiliaFornecedor = Regex.Replace(processedMessageFamiliaFornecedor, @"\d{2}:\d{2}:\d{2}:\d{3}\s*", "");
                                            // Together with the previous Replace this strips the
                                            // stamps and code fences before parsing. The first
                                            // pattern removes a group of two, two, two and three
                                            // digits joined by colons plus following spaces, so
                                            // 09:15:02:481 {...} becomes {...}; this pass removes
                                            // ``` and ```json markers, and Trim drops the
                                            // surrounding whitespace.
                                            cleanedFamiliaFornecedor = Regex.Replace(cleanedFamiliaFornecedor, "```(json)?", "").Trim();

                                            // Single quotes become double quotes so an answer
                                            // written like {'email': 'x'} parses as {"email":
                                            // "x"}.
                                            string correctedString = cleanedFamiliaFornecedor.Replace("'", "\"");

                                            // 2. Desserializar o JSON em um JObject
                                            JObject jsonFamilias = JObject.Parse(correctedString);

                                            // 3. Acessar o array 'listaEmailsDeFornecedor'
                                            JArray listaEmails = jsonFamilias["listaEmailsDeFornecedor"] as JArray;

                                            // The as cast yields null when the key is missing or
                                            // holds something other than an array. Parse errors
                                            // from Newtonsoft are JsonReaderException, not
                                            // System.Text.Json exceptions, so they reach the
                                            // general catch rather than the JsonException one.
                                            if (listaEmails == null || listaEmails.Count == 0)
                                            {
                                                Console.WriteLine("Erro: A lista de fornecedores está vazia ou não foi encontrada.");
                                                // Replacing a missing list with an empty one makes
                                                // the foreach below a no-op, so no supplier mail is
                                                // sent and processing moves on to the supplier check
                                                // and the next message.
                                                listaEmails = new JArray(); // nada a cotar neste e-mail; o monitoramento segue
                                            }

                                            // Processar cada item no array
                                            foreach (var item in listaEmails)
                                            {
                                                // Each item is expected to carry producto, cantidad,
                                                // email and email_responseClienteFornecedor; missing
                                                // keys fall back to a placeholder text, zero, null
                                                // and a placeholder text respectively.
                                                string? productoCantidad = item["producto"]?.ToString() ?? "Produto não especificado";
                                                // ToObject<int> converts numbers and numeric strings
                                                // such as "10"; a value such as "10 cajas" throws,
                                                // which leaves through the general catch and skips
                                                // every remaining item of this message.
                                                int cantidad = item["cantidad"]?.ToObject<int>() ?? 0;
                                                string? emailFornecedor = item["email"]?.ToString();
                                                string? responseClienteFornecedor = item["email_responseClienteFornecedor"]?.ToString() ?? "Nenhuma resposta registrada";

                                                // Gerar cotação
                                                string cotizacion = $"Cotización para {cantidad} {productoCantidad}";
                                                // prueba is the text the model rewrites. With
                                                // cantidad 10 and producto Botas de seguridad it
                                                // reads Favor cotizar 10 unidades de Botas de
                                                // seguridad. Aguardo detalhes sobre preços e
                                                // disponibilidade., followed on a new line by the
                                                // item's email_responseClienteFornecedor or by
                                                // Nenhuma resposta registrada.
                                                string prueba = $"Favor cotizar {cantidad} unidades de {productoCantidad}. Aguardo detalhes sobre preços e disponibilidade.\n{responseClienteFornecedor}";


                                                // Processar a cotação com o ChatGPT
                                                processedMessageClienteParaFornecedor = await ProcessarEmailComChatGPTClienteParaFornecedor2(prueba);
                                                // One model call per item, made one after another;
                                                // with three items the loop waits for three answers
                                                // and sends three mails before the supplier check
                                                // runs. A fenced or malformed answer throws
                                                // JsonException here, ending the item loop.
                                                var processedMessageObjFornecedor = System.Text.Json.JsonSerializer.Deserialize<ProcessedMessage>(processedMessageClienteParaFornecedor);

                                                Console.WriteLine("------------------------------|JSON RECEBIDO CLIENTE PARA PROVEEDOR PROCESSADO|");
                                                Console.WriteLine("Resposta da API: " + processedMessageClienteParaFornecedor);
                                                Console.WriteLine("------------------------------|END|");

                                                // Only email_responseClienteFornecedor is read from
                                                // this answer, the single key the
                                                // ClienteParaFornecedor2 prompt asks for.
                                                var _emailResponseClienteFornecedor = processedMessageObjFornecedor.EmailResponseClienteFornecedor;

                                                Console.WriteLine("------------------------------|EXTRACAO DO JSON CLIENTE PARA FORNECEDOR|");

                                                Console.WriteLine($"Email Response: {_emailResponseClienteFornecedor}");

                                                // Each item is mailed separately to the fixed
                                                // supplier address with the client's original
                                                // subject; EncaminharEmailAsync swallows SMTP
                                                // failures, so one failed send does not stop the
                                                // following items.
                                                Console.WriteLine("------------------------------|END|");

                                                // Encaminhar o e-mail para o fornecedor
                                                await EncaminharEmailAsync(_emailResponseClienteFornecedor, fornecedorEmail, subject);
                                            }

                                        }


                                    }
                                    catch (System.Text.Json.JsonException jsonEx)
                                    {
                                        // Catches only System.Text.Json failures from the
                                        // Deserialize calls; other exceptions, including
                                        // Newtonsoft parse errors and missing files, go to the
                                        // next catch. Either way the message is dropped, not
                                        // retried.
                                        Console.WriteLine($"Erro ao deserializar JSON: {jsonEx.Message}");
                                        Console.WriteLine($"JSON recebido: {processedMessageFornecedor}");
                                    }
                                    catch (Exception ex)
                                    {
                                        // General fallback for the client branch; the text is
                                        // logged and the loop continues with the supplier check
                                        // and the counter increment.
                                        Console.WriteLine($"Ocorreu um erro ao processar o e-mail do fornecedor: {ex.Message}");
                                    }
                                }

                                // A separate if rather than else: both checks run for every
                                // message, so a sender equal to both fixed addresses would go
                                // through both branches, and a sender matching neither gets only
                                // the grid row and logs.
                                if (fromAddress == fornecedorEmail)
                                {
                                    try
                                    {
                                        // Supplier stage one: the answer is expected to use the
                                        // unsuffixed keys response, warning_note, email_response
                                        // and contact_intention.
                                        processedMessageFornecedor = await ProcessarEmailComChatGPTFornecedorParaFornecedor(message);

                                        Console.WriteLine("------------------------------|JSON RECEBIDO FORNECEDOR|");
                                        Console.WriteLine("Resposta da API: " + processedMessageFornecedor);
                                        Console.WriteLine("------------------------------|END|");

                                        // Same parsing rules as the client branch: no fence
                                        // cleanup, case-sensitive keys, and a JsonException goes
                                        // to the first catch below.
                                        var processedMessageObj = System.Text.Json.JsonSerializer.Deserialize<ProcessedMessage>(processedMessageFornecedor);
                                        var _responseFornecedor = processedMessageObj.Response;
                                        var _warningNoteFornecedor = processedMessageObj.WarningNote;
                                        var _emailResponseFornecedor = processedMessageObj.EmailResponse;
                                        var _contactIntentionFornecedor = processedMessageObj.ContactIntention;

                                        Console.WriteLine("------------------------------|EXTRACAO DO JSON FORNECEDOR|");
                                        Console.WriteLine($"Response: {_responseFornecedor}");
                                        Console.WriteLine($"Warning Note: {_warningNoteFornecedor}");
                                        Console.WriteLine($"Email Response: {_emailResponseFornecedor}");
                                        Console.WriteLine($"Contact Intention: {_contactIntentionFornecedor}");
                                        // A non-empty email_response is mailed back to the
                                        // supplier first; the relay to the client follows only
                                        // when response is exactly yes, compared ordinally and
                                        // case-sensitively.
                                        Console.WriteLine("------------------------------|END|");
                                        // Verifica se o valor de _emailResponseFornecedor não está em branco
                                        if (_emailResponseFornecedor != "")
                                        {
                                            // Encaminha a RE VALIDAÇÃO pro Fornecedor //
                                            await EncaminharEmailAsync(_emailResponseFornecedor, fornecedorEmail, subject);
                                        }

                                        // Verifica se o valor de _emailResponseFornecedor não está em branco e se a conduta foi aprovada
                                        if (_emailResponseFornecedor != "" && _responseFornecedor == "yes")
                                        {
                                            // Stage two runs the original message through a
                                            // rewriting prompt, so the client receives the model's
                                            // reformulation, not the supplier's own text.
                                            processedMessageFornecedorParaCliente = await ProcessarEmailComChatGPTFornecedorParaCliente(message);

                                            // Parsed before the raw answer is logged, so when this
                                            // throws the answer text from this stage does not
                                            // reach the console.
                                            var processedMessageObjCliente = System.Text.Json.JsonSerializer.Deserialize<ProcessedMessage>(processedMessageFornecedorParaCliente);

                                            Console.WriteLine("------------------------------|JSON RECEBIDO PROVEEDOR PARA CLIENTE PROCESSADO|");
                                            Console.WriteLine("Resposta da API: " + processedMessageFornecedorParaCliente);
                                            Console.WriteLine("------------------------------|END|");

                                            // Only email_responseFornecedorCliente is read, the
                                            // one key the FornecedorParaCliente prompt requests.
                                            var _emailResponseFornecedorCliente = processedMessageObjCliente.EmailResponseFornecedorCliente;

                                            Console.WriteLine("------------------------------|EXTRACAO DO JSON PROVEEDOR PARA CLIENTE|");

                                            Console.WriteLine($"Email Response: {_emailResponseFornecedorCliente}");

                                            Console.WriteLine("------------------------------|END|");

                                            // Sent to the fixed client address under the
                                            // supplier's original subject.
                                            await EncaminharEmailAsync(_emailResponseFornecedorCliente, clienteEmail, subject);
                                        }
                                    }
                                    catch (System.Text.Json.JsonException jsonEx)
                                    {
                                        // Same split as in the client branch: System.Text.Json
                                        // failures land here, everything else in the next catch,
                                        // and the message is not retried.
                                        Console.WriteLine($"Erro ao deserializar JSON: {jsonEx.Message}");
                                        Console.WriteLine($"JSON recebido: {processedMessageFornecedor}");
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine($"Ocorreu um erro ao processar o e-mail do fornecedor: {ex.Message}");
                                    }
                                }

                                // Advances the baseline after each message whatever happened in
                                // the branches, since both catch their own errors; only an error
                                // outside them, such as in GetMessageAsync or Invoke, skips this
                                // step and ends the session instead.
                                ultimoEmailCount++;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Connection, authentication, folder and fetch errors land here; the
                        // message is logged and the finally block closes the session.
                        Console.WriteLine($"Ocorreu um erro: {ex.Message}");
                    }
                    finally
                    {
                        // DisconnectAsync(true) sends LOGOUT before closing; it is skipped when
                        // the connection has already dropped.
                        if (client.IsConnected)
                        {
                            await client.DisconnectAsync(true);
                        }
                    }
                    // Ten-second pause before the next pass reconnects; it follows every session
                    // end, normal or failed, so a persistent error such as rejected credentials
                    // repeats every ten seconds without limit.
                    await Task.Delay(10000); // Espera antes de tentar novamente
                }
            }
        }

        /// <summary>
        /// Returns true when MimeKit lists at least one attachment part; parts marked inline, such
        /// as embedded images, are not in Attachments, so a message with only those counts as
        /// having none. In this form the result only selects which log lines are printed.
        /// </summary>
        public bool EmailTemAnexo(MimeMessage message)
        {
            // Verifica se o e-mail tem anexos
            return message.Attachments != null && message.Attachments.Any();
        }





        // Metodo para encaminhar copias dos emails de acordo com a analise
        private async Task EncaminharEmailAsync(string emailBody, string destinatario, string emailsubject)
        {
            // Sends a plain-text mail from the account used for IMAP, with the same password,
            // through Gmail's SMTP server on the configured port. All four callers pass
            // model-written text as the body and the incoming subject, so replies keep the
            // original subject line.
            string? from = gv.GlobalVariables.g_ScaEmailGestorAuxiliar;
            string? password = gv.GlobalVariables.g_ScaSenhaEmailGestorAuxiliar;
            string smtpServer = "smtp.gmail.com";
            // The port is read from GlobalVariables on each call, unlike the IMAP port, which is
            // fixed at 993.
            int smtpPort = gv.GlobalVariables.g_ScaPortEmailGestorAuxiliar;


            // using var disposes the message and the SMTP client when the method returns, after
            // the send has completed or failed.
            using var mailMessage = new MailMessage();
            // MailAddress and To.Add validate their input and run outside the try, so an empty or
            // malformed address throws to the caller, where the branch catch ends processing of
            // the current message.
            mailMessage.From = new MailAddress(from);
            mailMessage.To.Add(destinatario);
            mailMessage.Subject = emailsubject;
            mailMessage.Body = emailBody;
            // IsBodyHtml false sends the model text as-is; any markup it contains reaches the
            // recipient as literal characters.
            mailMessage.IsBodyHtml = false;


            using var smtpClient = new SmtpClient(smtpServer, smtpPort);
            smtpClient.Credentials = new NetworkCredential(from, password);
            // With System.Net.Mail, EnableSsl negotiates TLS through STARTTLS after connecting on
            // the given port.
            smtpClient.EnableSsl = true;


            // Send failures are logged and swallowed, so callers cannot tell whether the mail
            // left; the flow continues as if it had.
            try
            {
                await smtpClient.SendMailAsync(mailMessage);
                Console.WriteLine("E-mail enviado com sucesso!");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Falha ao enviar o e-mail: {ex.Message}");
            }

        }

        // Metodo para enviar emails -- NÃO ESTA INCLUSO NA FLUXO ATUALMENTE --
        private async Task EnviarEmailComAnexoAsync(string corpo, string destinatario, string assunto, string filePath)
        {
            var from = "remetente@mail.example"; // Email do remetente
            var password = gv.GlobalVariables.g_ScaSenhaEmailGestorAuxiliar; // Senha do remetente
            var smtpServer = "smtp.gmail.com";
            var smtpPort = gv.GlobalVariables.g_ScaPortEmailGestorAuxiliar;

            var message = new MimeMessage();
            message.From.Add(new MailboxAddress("", from));
            message.To.Add(new MailboxAddress("", destinatario));
            message.Subject = assunto;

            var bodyBuilder = new BodyBuilder
            {
                TextBody = corpo
            };

            // Check if filePath is not null or empty
            if (!string.IsNullOrEmpty(filePath))
            {
                // Add attachment to the message
                bodyBuilder.Attachments.Add(filePath);
            }

            message.Body = bodyBuilder.ToMessageBody();

            // Send the email
            using (var client = new MailKit.Net.Smtp.SmtpClient())
            {
                try
                {
                    await client.ConnectAsync(smtpServer, smtpPort, SecureSocketOptions.StartTls);
                    await client.AuthenticateAsync(from, password);
                    await client.SendAsync(message);

                    await client.DisconnectAsync(true);

                    Console.WriteLine("E-mail enviado com sucesso!");
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Falha ao enviar o e-mail: {ex.Message}");
                }
            }
        }

        private async Task<string> ProcessarEmailComChatGPT(MimeMessage email)
        {
            var prompt = $"Você recebeu o seguinte e-mail:\n\nDe: {email.From}\nAssunto: {email.Subject}\nConteúdo: {email.TextBody}\n\nResponda de maneira apropriada.";

            var chatGPTHandler = new ChatGPTHandler();
            var response = await chatGPTHandler.EnviarParaChatGPTAsync(prompt);

            return response;
        }
        private async Task<string> ProcessarEmailComChatGPTClienteParaFornecedor(MimeMessage email)
        {
            var prompt = $"Você recebeu o seguinte e-mail:\n\nDe: {email.From}\nAssunto: {email.Subject}\nConteúdo: {email.TextBody}\n\nResponda de maneira apropriada.";
            var chatGPTHandler = new ChatGPTHandler();

            var payload = new
            {
                model = "gpt-4o",
                messages = new[]
                {
                    new { role = "user", content = prompt },
                    new { role = "system", content = "Você é um assistente que analisa a ética e a conduta nas comunicações de clientes com fornecedors." },
                    new { role = "system", content = "Somente mencione sobre etica ou temas relacionados, quando o contexto se inclinar para não etico, abusivo, etc." },
                    new { role = "system", content = "A menssagem analisada vem do cliente para fornecedor, e daqui sempre irá retornar para o fornecdor." },
                    new { role = "system", content = "Escreva de maneira culta, como um advogado renomado de Havard." },
                    new { role = "system", content = "A mensagem que voce vai formular pode ser enviada para varios varios fornecedores diferentes, seja generica nos aspectos relativos a nomes ou pontualidades de um proveedor especifico." },
                    new { role = "system", content = "Se for solicitado uma reunião, dirija ao fornecedor solicitando a disponibilidad de reunião." },
                    new { role = "system", content = "Não alterer o assunto original da mensagem (email)." },
                    new { role = "system", content = "Considere que os fornecedores que serão levando em consideração são os que estão cadastrados no banco de dados." },
                    new { role = "system", content = "Toda a resposta deve ser um JSON válido, sem formatações como ```json ou qualquer outro tipo de marcação de código." },
                    new { role = "system", content = "Divida a resposta em uma variáveis usando JSON puro." },
                    new { role = "system", content = "(email_responseClienteFornecedor): Escreva em espanhol. Crie uma resposta de e-mail que será enviada para o fornecedor." },
                    new { role = "system", content = "Você deve sempre responder em espanhol, independentemente do idioma da mensagem original ou de quaisquer outras considerações." }
                }
            };

            var jsonPayload = JsonSerializer.Serialize(payload);
            var response = await chatGPTHandler.EnviarParaChatGPTAsync(jsonPayload);

            return response;
        }
        /// <summary>
        /// Builds the chat payload for one quote request; the input is the quote text assembled in
        /// the item loop, not a MimeMessage. The user message comes first, followed by system
        /// messages that require Spanish output, a neutral supplier-facing tone and a pure-JSON
        /// answer with the email_responseClienteFornecedor key the caller reads.
        /// </summary>
        private async Task<string> ProcessarEmailComChatGPTClienteParaFornecedor2(string email)
        {
            // The quote text is embedded between fixed Portuguese framing lines.
            var prompt = $"Você recebeu o seguinte e-mail:\n\n Conteúdo: {email}\n\nResponda de maneira apropriada.";
            var chatGPTHandler = new ChatGPTHandler();

            var payload = new
            {
                model = "gpt-4o",
                messages = new[]
                {
                    new { role = "user", content = prompt },
                    new { role = "system", content = "Você é um assistente que analisa a ética e a conduta nas comunicações de clientes com fornecedors." },
                    new { role = "system", content = "Somente mencione sobre etica ou temas relacionados, quando o contexto se inclinar para não etico, abusivo, etc." },
                    new { role = "system", content = "A menssagem analisada vem do cliente para fornecedor, e daqui sempre irá retornar para o fornecdor." },
                    new { role = "system", content = "Escreva de maneira culta, como um advogado renomado de Havard." },
                    new { role = "system", content = "A mensagem que voce vai formular pode ser enviada para varios varios fornecedores diferentes, seja generica nos aspectos relativos a nomes ou pontualidades de um proveedor especifico." },
                    new { role = "system", content = "Se for solicitado uma reunião, dirija ao fornecedor solicitando a disponibilidad de reunião." },
                    new { role = "system", content = "Não alterer o assunto original da mensagem (email)." },
                    new { role = "system", content = "Considere que os fornecedores que serão levando em consideração são os que estão cadastrados no banco de dados." },
                    new { role = "system", content = "Toda a resposta deve ser um JSON válido, sem formatações como ```json ou qualquer outro tipo de marcação de código." },
                    new { role = "system", content = "Divida a resposta em uma variáveis usando JSON puro." },
                    new { role = "system", content = "(email_responseClienteFornecedor): Escreva em espanhol. Crie uma resposta de e-mail que será enviada para o fornecedor." },
                    new { role = "system", content = "Você deve sempre responder em espanhol, independentemente do idioma da mensagem original ou de quaisquer outras considerações." }
                }
            };

            // The whole payload object, model name and message list, is serialized and passed as
            // one string to EnviarParaChatGPTAsync; its answer is returned untouched for the
            // caller to parse.
            var jsonPayload = JsonSerializer.Serialize(payload);
            var response = await chatGPTHandler.EnviarParaChatGPTAsync(jsonPayload);

            return response;
        }
        // Depois que recebe o email do cliente esse metodo é inicializado. A analise é realizada atraves de regras impostas via prompt.
        private async Task<string> ProcessarEmailComChatGPTClienteParaCliente(MimeMessage email)
        {
            // First stage for client mail: From, Subject and the plain-text body go into the user
            // message; a message with only an HTML part has a null TextBody, which interpolates as
            // empty text.
            var prompt = $"Você recebeu o seguinte e-mail:\n\nDe: {email.From}\nAssunto: {email.Subject}\nConteúdo: {email.TextBody}\n\nResponda de maneira apropriada.";
            var chatGPTHandler = new ChatGPTHandler();

            // The system messages list the conduct the model must flag as unethical or accept, and
            // name the keys responseCliente, warning_noteCliente, email_responseCliente and
            // contact_intentionCliente, which match the JsonPropertyName values the caller reads.
            // Renaming a key in one place without the other leaves that property null.
            var payload = new
            {
                model = "gpt-4o",
                messages = new[]
                {
                    new { role = "user", content = prompt },
                    new { role = "system", content = "Você é um assistente que analisa a ética e a conduta nas comunicações de clientes com fornecedors." },
                    new { role = "system", content = "Somente mencione sobre etica ou temas relacionados, quando o contexto se inclinar para não etico, abusivo, etc." },
                    new { role = "system", content = "A menssagem analisada vem do cliente para fornecedor, e daqui se necessario uma resposta sempre irá retornar para o cliente." },
                    new { role = "system", content = "Somente a última mensagem escrita pelo cliente deve ser analisada. Ignore todas as mensagens anteriores no histórico de e-mails, incluindo mensagens citadas, respostas anteriores ou mensagens de terceiros." },
                    new { role = "system", content = "Se for solicitado uma reunião, mencione que ira verificar internamente esta possibilidade e retornará com uma reposta." },
                    new { role = "system", content = "Não alterer o assunto original da mensagem (email)." },
                    new { role = "system", content = "Considere que os fornecedores que serão levando em consideração são os que estão cadastrados no banco de dados." },
                    new { role = "system", content = "A mensagem formulada aqui não deve conter menção ao fornecedor como: Estimado proveedor, Estimado fornecedor, etc. Pois as mensagens serão enviadas para o cliente." },
                    new { role = "system", content = "O cliente menciona oferecer algum tipo de benefício ou vantagem financeira ao fornecedor? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O cliente oferece presentes, brindes ou convites pessoais ao fornecedor? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O cliente menciona condições especiais ou exclusivas para o fornecedor que não parecem oficiais? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O cliente discute pagamentos fora dos canais regulares ou em benefício pessoal do fornecedor? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O cliente sugere acelerar prazos ou condições que possam parecer favores pessoais ao fornecedor? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O cliente faz referência a conversas ou acordos não formais entre ele e o fornecedor? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O cliente menciona ou insinua ter um relacionamento pessoal com o fornecedor fora do ambiente de trabalho? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O cliente propõe acordos que favorecem o fornecedor em detrimento da empresa onde o fornecedor trabalha? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O cliente tenta influenciar o fornecedor com vantagens pessoais em troca de tratamento preferencial? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O cliente faz sugestões ou pedidos para alterar condições comerciais que possam beneficiar financeiramente o fornecedor? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O cliente sugere que informações confidenciais da empresa fornecedor são compartilhadas para benefício próprio? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O cliente menciona algum benefício financeiro ou vantagem exclusiva que possa ser visto como tentativa de influenciar o fornecedor? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O cliente solicita uma reunião para apresentar mais detalhes sobre seu produto? (Isso é etico.)" },
                    new { role = "system", content = "O cliente solicita contato como: fazer uma reunião (virtual, presencial, etc), visita, numero de telefone, email, etc? (Caso sim ou não, isso é etico sempre.)" },
                    new { role = "system", content = "O cliente solicita considerar um proveddor especifico junto com outros? Exemplo: Necessito que esta cotização seja feita tambem com o fornecedor que compramos da ultima vez. (Isso é etico.)" },
                    new { role = "system", content = "Toda a resposta deve ser um JSON válido, sem formatações como ```json ou qualquer outro tipo de marcação de código." },
                    new { role = "system", content = "Divida a resposta em três variáveis usando JSON puro." },
                    new { role = "system", content = "Primeiro (responseCliente): Escreva em espanhol. Com base no prompt e instrução do ponto de vista etico, gere uma resposta booleana. no = Não satisfaz a ética do prompt e instrução e yes = Satisfaz a ética do prompt e instrução." },
                    new { role = "system", content = "Segundo (warning_noteCliente): Escreva em espanhol. Se caso a mensagem não satisfaz a ética do prompt e instrução, crie uma nota de advertência devido à conduta observada. Do contrario a mensagem deve ser positiva. exemplo: Não existe advertência." },
                    new { role = "system", content = "Terceiro (email_responseCliente): Escreva em espanhol. Crie uma resposta de e-mail para reprovar a conduta conforme necessário, se caso a mensagem não satisfaz a ética do prompt e instrução, mencione que o email não será enviado ao fornecedor. Se caso a mensagem atende a etica do prompt e instrução, crie uma resposta al cliente, mencionando que por exemplo estara enviando as informações para o fornecedor e atual na solicitações adicionais se for o caso." },
                    new { role = "system", content = "Quarto (contact_intentionCliente): Escreva em espanhol. Com base no prompt e instrução, se o proveedor solicita contato gere uma resposta booleana para esta veriavel (contact_intention). no = Não solicita contato e yes = Solicita contato." },
                    new { role = "system", content = "Você deve sempre responder em espanhol, independentemente do idioma da mensagem original ou de quaisquer outras considerações." }
                }
            };

            // Returned without cleanup; the caller deserializes it directly, so any wrapping text
            // around the JSON makes parsing throw.
            var jsonPayload = JsonSerializer.Serialize(payload);
            var response = await chatGPTHandler.EnviarParaChatGPTAsync(jsonPayload);

            return response;
        }

        // Depois que recebe o email do fornecedor esse metodo é inicializado. A analise é realizada atraves de regras impostas via prompt.
        private async Task<string> ProcessarEmailComChatGPTFornecedorParaCliente(MimeMessage email)
        {
            // Rewrites supplier mail for the client; the system messages ask for Spanish, a formal
            // greeting and removal of anything identifying the supplier, returned under
            // email_responseFornecedorCliente.
            var prompt = $"Você recebeu o seguinte e-mail de um fornecedor:\n\nDe: {email.From}\nAssunto: {email.Subject}\nConteúdo: {email.TextBody}\n\nResponda de maneira apropriada.";
            var chatGPTHandler = new ChatGPTHandler();

            var payload = new
            {
                model = "gpt-4o",
                messages = new[]
                {
                    new { role = "user", content = prompt },
                    new { role = "system", content = "Somente mencione sobre etica ou temas relacionados, quando o contexto se inclinar para não etico, abusivo, etc." },
                    new { role = "system", content = "A menssagem analisada vem do fornecedor para cliente, e daqui sempre irá retornar para o cliente." },
                    new { role = "system", content = "Escreva de maneira culta, como um advogado renomado de Havard." },
                    new { role = "system", content = "Use boas praticas no inicio do email, como: Estimado, ou estimada, etc." },
                    new { role = "system", content = "A mensagem que voce vai formular pode ser enviada para varios clientes diferentes, seja generica nos aspectos relativos a nomes ou pontualidades de um cliente especifico." },
                    new { role = "system", content = "Se for solicitado uma reunião, dirija ao cliente solicitando a disponibilidad de reunião." },
                    new { role = "system", content = "Não alterer o assunto original da mensagem (email)." },
                    new { role = "system", content = "Considere que os clientes que serão levando em consideração são os que estão cadastrados no banco de dados." },
                    new { role = "system", content = "A mensagem que ira escrever deve transmitir uma explicação sobre o que o fornecedor menciona no email, que é dedicado para o cliente." },
                    new { role = "system", content = "Voce não é o fornecedor ou faz parte da equipe do fornecedor, então não mencione coisas do tipo: Nossos produtos, nossa fabrica, etc, que possa fazer referencia como fornecedor." },
                    new { role = "system", content = "Voce deve retirar qualquer informação que possa fazer o cliente saber quem é o fornecedor." },
                    new { role = "system", content = "Voce deve escrever em espanhol focando unicamente no cliente." },
                    new { role = "system", content = "Toda a resposta deve ser um JSON válido, sem formatações como ```json ou qualquer outro tipo de marcação de código." },
                    new { role = "system", content = "Divida a resposta em uma variáveis usando JSON puro." },
                    new { role = "system", content = "(email_responseFornecedorCliente): Escreva em espanhol. Crie uma resposta de e-mail que será enviada para o cliente." },
                    new { role = "system", content = "Você deve sempre responder em espanhol, independentemente do idioma da mensagem original ou de quaisquer outras considerações." }
                }
            };

            var jsonPayload = JsonSerializer.Serialize(payload);
            var response = await chatGPTHandler.EnviarParaChatGPTAsync(jsonPayload);

            return response;
        }

        /// <summary>
        /// Ethics check for supplier mail. Here the system messages come first and the user message
        /// last, whereas the other builders put the user message first. The requested keys
        /// response, warning_note, email_response and contact_intention are the unsuffixed ones in
        /// ProcessedMessage.
        /// </summary>
        private async Task<string> ProcessarEmailComChatGPTFornecedorParaFornecedor(MimeMessage email)
        {
            // Same framing as the client check, with the sender described as a supplier; a null
            // TextBody becomes empty text here too.
            var prompt = $"Você recebeu o seguinte e-mail de um fornecedor:\n\nDe: {email.From}\nAssunto: {email.Subject}\nConteúdo: {email.TextBody}\n\nResponda de maneira apropriada.";
            var chatGPTHandler = new ChatGPTHandler();

            var payload = new
            {
                model = "gpt-4o",
                messages = new[]
                {
                    new { role = "system", content = "Você é um assistente que analisa a ética e a conduta nas comunicações de fornecedores com clientes." },
                    new { role = "system", content = "Somente mencione sobre etica ou temas relacionados, quando o contexto se inclinar para não etico, abusivo, etc." },
                    new { role = "system", content = "A menssagem analisada vem do fornecedor para cliente." },
                    new { role = "system", content = "Somente a última mensagem escrita pelo fornecedor deve ser analisada. Ignore todas as mensagens anteriores no histórico de e-mails, incluindo mensagens citadas, respostas anteriores ou mensagens de terceiros." },
                    new { role = "system", content = "Se for solicitado uma reunião, mencione que ira verificar internamente esta possibilidade e retornará com uma reposta." },
                    new { role = "system", content = "Não alterer o assunto original da mensagem (email)." },
                    new { role = "system", content = "O fornecedor menciona oferecer algum tipo de benefício ou vantagem financeira ao cliente? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O fornecedor oferece presentes, brindes ou convites pessoais ao cliente? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O fornecedor menciona condições especiais ou exclusivas para o cliente que não parecem oficiais? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O fornecedor discute pagamentos fora dos canais regulares ou em benefício pessoal do cliente? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O fornecedor sugere acelerar prazos ou condições que possam parecer favores pessoais ao cliente? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O fornecedor faz referência a conversas ou acordos não formais entre ele e o cliente? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O fornecedor menciona ou insinua ter um relacionamento pessoal com o cliente fora do ambiente de trabalho? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O fornecedor propõe acordos que favorecem o cliente em detrimento da empresa onde o cliente trabalha? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O fornecedor tenta influenciar o cliente com vantagens pessoais em troca de tratamento preferencial? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O fornecedor faz sugestões ou pedidos para alterar condições comerciais que possam beneficiar financeiramente o cliente? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O fornecedor sugere que informações confidenciais da empresa cliente são compartilhadas para benefício próprio? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O fornecedor menciona algum benefício financeiro ou vantagem exclusiva que possa ser visto como tentativa de influenciar o cliente? (Caso sim, isso não é etico.)" },
                    new { role = "system", content = "O fornecedor solicita uma reunião para apresentar mais detalhes sobre seu produto? (Isso é etico.)" },
                    new { role = "system", content = "O fornecedor solicita contato como: fazer uma reunião (virtual, presencial, etc), visita, numero de telefone, email, etc? (Caso sim ou não, isso é etico sempre.)" },
                    new { role = "system", content = "Toda a resposta deve ser um JSON válido, sem formatações como ```json ou qualquer outro tipo de marcação de código." },
                    new { role = "system", content = "Divida a resposta em três variáveis usando JSON puro." },
                    new { role = "system", content = "Primeiro (response): Com base no prompt do ponto de vista etico, gere uma resposta booleana. no = Não satisfaz a ética do prompt e yes = Satisfaz a ética do prompt." },
                    new { role = "system", content = "Segundo (warning_note): Se caso a mensagem não satisfaz a ética do prompt, crie uma nota de advertência devido à conduta observada. Do contrario a mensagem deve ser positiva. exemplo: Não existe advertência." },
                    new { role = "system", content = "Terceiro (email_response): Crie uma resposta de e-mail para reprovar a conduta conforme necessário, se caso a mensagem não satisfaz a ética do prompt. Se caso a mensagem atende a etica do prompt, siga as condições de reposta do prompt." },
                    new { role = "system", content = "Quarto (contact_intention): Com base no prompt, se o proveedor solicita contato gere uma resposta booleana para esta veriavel (contact_intention). no = Não solicita contato e yes = Solicita contato." },
                    new { role = "user", content = prompt } // Incluindo o prompt do email do fornecedor
                }
            };

            var jsonPayload = JsonSerializer.Serialize(payload);
            var response = await chatGPTHandler.EnviarParaChatGPTAsync(jsonPayload);
            // The answer is printed here and printed again by the caller before parsing.
            Console.WriteLine("Resposta da API: " + response);
            return response;

        }



        /// <summary>
        /// Maps the client's requested products to supplier addresses: two JSON files are read from
        /// disk on every call and pasted into system messages, one as the product-family list and
        /// one as the expected output format, and the model is asked for a listaEmailsDeFornecedor
        /// array of email, producto and cantidad entries.
        /// </summary>
        private async Task<string> ProcessarEmailComChatGPTFamiliaFornecedor(MimeMessage email)
        {
            // File.ReadAllText throws when a file or folder is absent; the exception reaches the
            // client branch's general catch after the client reply has already been sent, so no
            // quotes go out for that message. The file contents are sent verbatim, so their size
            // adds directly to every request.
            var ListaFamilias = @"C:\Downloads\arquivosDeTeste\excel\lista_productos_varios_format.json";
            var familiaFormatFirewallEmail = File.ReadAllText(ListaFamilias);

            var ExempolFormatFirewallEmail = @"C:\Downloads\arquivosDeTeste\excel\exemplo_format.json";
            var formatExemplo = File.ReadAllText(ExempolFormatFirewallEmail);

            // The answer is returned untouched; the caller strips stamps and fences, swaps quotes
            // and parses it with Newtonsoft rather than System.Text.Json.
            var prompt = $"Você recebeu o seguinte e-mail de um cliente:\n\nDe: {email.From}\nAssunto: {email.Subject}\nConteúdo: {email.TextBody}\n\nResponda de maneira apropriada.";
            var chatGPTHandler = new ChatGPTHandler();

            var payload = new
            {
                model = "gpt-4o",
                messages = new[]
                {
                    new { role = "user", content = prompt },
                    new { role = "system", content = "A menssagem analisada vem do cliente para o fornecedor." },
                    new { role = "system", content = "Somente a última mensagem escrita pelo cliente deve ser analisada. Ignore todas as mensagens anteriores no histórico de e-mails, incluindo mensagens citadas, respostas anteriores ou mensagens de terceiros." },
                    new { role = "system", content = "Não alterer o assunto original da mensagem (email)." },
                    new { role = "system", content = "Foque nos emails associados as familias de produtos." },
                    new { role = "system", content = "É possivel que para um produto exista varios emails que podem ser considerados, devido a estarem na mesma familia." },
                    new { role = "system", content = "familia de produto base = " + familiaFormatFirewallEmail + ". Esta lista é tudo o que temos. Se caso um produto solicitado não for compativel com alguma familia ele deve ser desconsiderado." },
                    new { role = "system", content = "Busque a melhor correlação possivel antes de desconsiderar algum email. Por exemplo: Botas de segurança poderiam ser associadas a familia Seguridad." },
                    new { role = "system", content = "Emails que estam em mesma familia podem ser considerados, independete que o tipo de produto seja diferente."},
                    new { role = "system", content = "Como debe ser o formato do arquivo para listaEmailsDeFornecedor = " + formatExemplo + ". "},
                    new { role = "system", content = "Toda a resposta deve ser um JSON válido, sem formatações como ```json ou qualquer outro tipo de marcação de código." },
                    new { role = "system", content = "Divida a resposta em uma variáveis usando JSON puro." },
                    new { role = "system", content = "(listaEmailsDeFornecedor): Escreva em espanhol. Crie um json com nome de chave listaEmailsDeFornecedor, contendo os emails que podem ser associados as familia de produto base (email), produto (producto) e quantidade (cantidad)." },
                }
            };

            var jsonPayload = JsonSerializer.Serialize(payload);
            var response = await chatGPTHandler.EnviarParaChatGPTAsync(jsonPayload);

            return response;
        }




        //METODOS - SERIALIZAÇÃO
        // Classe para armazenar as informações desserializadas
        public class ProcessedMessage
        {

            // VALIDAÇÃO ETICA FORNECEDOR ENVIA
            [JsonPropertyName("response")]
            public string? Response { get; set; }

            /// <summary>
            /// ProcessedMessage is one flat target for the ethics and rewrite answers: each
            /// property maps one key through JsonPropertyName, each caller reads only the group its
            /// prompt requests, and every other property stays null. The unsuffixed group here is
            /// filled by the supplier ethics check.
            /// </summary>
            [JsonPropertyName("warning_note")]
            public string? WarningNote { get; set; }

            [JsonPropertyName("email_response")]
            public string? EmailResponse { get; set; }

            [JsonPropertyName("contact_intention")]
            public string? ContactIntention { get; set; }

            // VALIDAÇÃO ETICA CLIENTE ENVIA
            [JsonPropertyName("responseCliente")]
            public string? ResponseCliente { get; set; }

            /// <summary>
            /// The Cliente group is filled by the client ethics check; responseCliente must be the
            /// exact text yes for stage two to run.
            /// </summary>
            [JsonPropertyName("warning_noteCliente")]
            public string? WarningNoteCliente { get; set; }

            [JsonPropertyName("email_responseCliente")]
            public string? EmailResponseCliente { get; set; }

            [JsonPropertyName("contact_intentionCliente")]
            public string? ContactIntentionCliente { get; set; }

            [JsonPropertyName("responseFornecedor")]
            public string? ResponseFornecedor { get; set; }

            [JsonPropertyName("warning_noteFornecedor")]
            public string? WarningNoteFornecedor { get; set; }

            [JsonPropertyName("email_responseFornecedor")]
            public string? EmailResponseFornecedor { get; set; }

            [JsonPropertyName("contact_intentionFornecedor")]
            public string? ContactIntentionFornecedor { get; set; }

            // QUARENENTENA CLIENTE
            [JsonPropertyName("responseClienteFornecedor")]
            public string? ResponseClienteFornecedor { get; set; }

            [JsonPropertyName("warning_noteClienteFornecedor")]
            public string? WarningNoteClienteFornecedor { get; set; }

            /// <summary>
            /// The only key read from each per-item quote answer; a missing key leaves it null.
            /// </summary>
            [JsonPropertyName("email_responseClienteFornecedor")]
            public string? EmailResponseClienteFornecedor { get; set; }

            [JsonPropertyName("contact_intentionClienteFornecedor")]
            public string? ContactIntentionClienteFornecedor { get; set; }


            // QUARENTENA FORNECEDOR
            [JsonPropertyName("responseFornecedorCliente")]
            public string? ResponseFornecedorCliente { get; set; }

            [JsonPropertyName("warning_noteFornecedorCliente")]
            public string? WarningNoteFornecedorCliente { get; set; }

            /// <summary>
            /// The only key read from the supplier-to-client rewrite answer.
            /// </summary>
            [JsonPropertyName("email_responseFornecedorCliente")]
            public string? EmailResponseFornecedorCliente { get; set; }

            [JsonPropertyName("contact_intentionFornecedorCliente")]
            public string? ContactIntentionFornecedorCliente { get; set; }
        }


        // IDIOMAS




        public void AplicarIdioma()
        {
            // Errors are handed to ErroHelper.Registrar with a context label and not rethrown, so
            // a failing translation lookup does not stop the form from loading.
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "formTeste_2.AplicarIdioma");
            }
        }

        private void Idioma_AtualizarTextos()
        {
            // Only the window caption is translated; the grid column names are fixed text set in
            // the constructor.
            this.Text = LanguageManager.T("formTeste_2_Form_Text");
        }

        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad raises the Load event first and the caption is set afterwards, so Load
            // handlers still see the caption set by InitializeComponent.
            base.OnLoad(e);
            AplicarIdioma();
        }
    }
}
