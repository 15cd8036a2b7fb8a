/*
 * Data-access, mail, permission and grid helpers for a WinForms client over PostgreSQL through
 * Npgsql. The f_Busca methods read active, not-deleted configuration rows into lists held by the
 * instance. The generic methods build COUNT, INSERT, UPDATE and DELETE text from
 * column/operator/value tuples and bind only the values as parameters. Guarded permanent deletes
 * check "table.column" pairs against a fixed set, add a per-table company predicate, lock the row
 * in a transaction and count referencing rows before deleting. The rest sends SMTP mail, decides
 * button and grid-row visibility from two global permission matrices, checks for near-duplicate
 * names by Levenshtein distance and runs an MQTT websocket client; most database methods open
 * their connection and close it in finally, so each call stands alone.
 */
using Npgsql;
using NpgsqlTypes;
using LANLENOR.BD;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static gv.GlobalVariables;

namespace LANLENOR.Class
{
	/// <summary>
	/// Instance state is two connection wrappers plus the lists the f_Busca methods append to;
	/// everything else is either static or works per call.
	/// </summary>
	public class complexClass
	{
		/// <summary>
		/// Wraps one MQTTnet client. Start creates the client and wires its events, so SendCode
		/// only works on an instance whose Start has already run.
		/// </summary>
		public class MqttService
		{
			/// <summary>
			/// Null until Start runs; SendCode uses it directly, so calling SendCode first throws
			/// NullReferenceException.
			/// </summary>
			private MQTTnet.Client.IMqttClient mqttClient;

			/// <summary>
			/// Connects over MQTT-over-WebSocket and keeps reconnecting. The optional callback
			/// receives true on every successful connect and false on every disconnect, so a caller
			/// can drive a connection indicator from it.
			/// </summary>
			public async Task Start(string brokerIp, string clientId, Action<bool> callback = null)
			{
				var factory = new MQTTnet.MqttFactory();
				var options = new MQTTnet.Client.MqttClientOptionsBuilder()
					.WithWebSocketServer(ws => ws.WithUri("ws://" + brokerIp + ":8083/mqtt"))
					.WithClientId(clientId)
					.WithCredentials("<mqtt-user>", "<mqtt-password>")
					.Build();
				// A new client is created on each Start, replacing any earlier one held in the
				// field.
				mqttClient = factory.CreateMqttClient();

				// Runs after every successful connect, including automatic reconnects, so the
				// subscription below is made again each time. The callback fires before the
				// subscription completes.
				mqttClient.ConnectedAsync += async e => {
					Console.WriteLine("MQTT connected");
					callback?.Invoke(true);
					// The "#" wildcard matches every level under "testtopic/", which includes the
					// "testtopic/2" topic SendCode publishes to. AtMostOnce is QoS 0: no
					// acknowledgement and no redelivery.
					await mqttClient.SubscribeAsync(new MQTTnet.MqttTopicFilterBuilder()
						.WithTopic("testtopic/#")
						.WithQualityOfServiceLevel(MQTTnet.Protocol.MqttQualityOfServiceLevel.AtMostOnce)
						.Build());
				};

				// The payload is decoded as UTF-8 and only written to the console; no other part
				// of this class consumes incoming messages.
				mqttClient.ApplicationMessageReceivedAsync += async e => {
					string msg = System.Text.Encoding.UTF8.GetString(e.ApplicationMessage.PayloadSegment.ToArray());
					Console.WriteLine("Received MQTT message: " + msg);
				};

				// Each disconnect reports false, waits five seconds and reconnects with the same
				// options. A successful reconnect raises ConnectedAsync again, which reports true
				// and resubscribes.
				mqttClient.DisconnectedAsync += async e => {
					callback?.Invoke(false);
					Console.WriteLine("MQTT reconnecting");
					await Task.Delay(TimeSpan.FromSeconds(5));
					await mqttClient.ConnectAsync(options, CancellationToken.None);
				};

				try
				{
					// A failed first connection is caught and only printed, so Start returns
					// normally. Apart from that console line, the caller learns of success only
					// through the callback.
					await mqttClient.ConnectAsync(options, CancellationToken.None);
				}
				catch (Exception ex)
				{
					Console.WriteLine("Connection failed: " + ex.Message);
				}
			}

			/// <summary>
			/// Publishes the given text to the fixed topic "testtopic/2" with QoS 0. Exceptions
			/// from PublishAsync, for example when the client is not connected, reach the caller.
			/// </summary>
			public async Task SendCode(string message)
			{
				var msg = new MQTTnet.MqttApplicationMessageBuilder()
					.WithTopic("testtopic/2")
					.WithPayload(message)
					.WithQualityOfServiceLevel(MQTTnet.Protocol.MqttQualityOfServiceLevel.AtMostOnce)
					.Build();

				await mqttClient.PublishAsync(msg);
			}
		}

		/// <summary>
		/// Filled by f_BuscaParteSistema. The list is created once in the constructor and never
		/// cleared, so repeated calls on one instance append the same rows again.
		/// </summary>
		private List<GetSetGlobal> vGetSetParteSistema;
		/// <summary>
		/// Connection wrapper used only by f_BuscaParteSistema; every other database method goes
		/// through mConexion.
		/// </summary>
		private ConexionNpgsqlPostgreControle mConexionSIAControle;
		/// <summary>
		/// Filled by f_BuscaPosto. Like the other lists, rows from repeated calls accumulate.
		/// </summary>
		private List<GetSetGlobal> vGetSetPosto;
		/// <summary>
		/// Filled by f_BuscaAreaAcesso and returned by reference.
		/// </summary>
		private List<GetSetGlobal> vGetSetAreaAcesso;
		/// <summary>
		/// Filled by f_BuscaConfiguraNomeLableCodProd and returned by reference.
		/// </summary>
		private List<GetSetGlobal> vGetSetLableCodigo;
		/// <summary>
		/// Main connection wrapper for all queries except the system-part lookup. Methods obtain
		/// the connection from it and close it through it or through the returned NpgsqlConnection.
		/// </summary>
		private ConexionNpgsqlPostgreSQL mConexion;

		/// <summary>Maps each "schema.table" con su columna de empresa, para acotar DELETEs entre tablas de distintas empresas.</summary>
		private static readonly Dictionary<string, string> s_ColunaEmpresaPorTabela = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "area_acesso", "aa_fk_id_company" },
			{ "arquivo", "arquivo_fk_id_company" },
			{ "arquivo_aprovacao_processo", "aap_fk_id_company" },
			{ "arquivo_aprovacao_ciclo", "aac_fk_id_company" },
			{ "arquivo_aprovacao_grupo", "aag_fk_id_company" },
			{ "arquivo_aprovacao_responsabilidade", "aar_fk_id_company" },
			{ "arquivo_aprovacao_interacao", "aai_fk_id_company" },
			{ "arquivo_aprovacao_interacao_anexo", "aaia_fk_id_company" },
			{ "arquivo_grupo_funcional", "agf_fk_id_company" },
			{ "arquivo_lista_item", "ali_fk_id_company" },
			{ "arquivo_notificacao", "an_fk_id_company" },
			{ "calibracao", "ca_fk_id_company" },
			{ "calibracao_valor", "cv_fk_id_company" },
			{ "client", "cli_fk_empresa" },
			{ "cliente_info_auxiliar", "cia_fk_id_empresa" },
			{ "codigo_produto", "cp_fk_id_company" },
			{ "cotizacao_diario", "cdi_fk_id_empresa" },
			{ "cronograma", "crg_fk_id_empresa" },
			{ "cronograma_versao", "crv_fk_id_company" },
			{ "cronograma_versao_coluna", "cvc_fk_id_company" },
			{ "cronograma_versao_precedente", "cvp_fk_id_company" },
			{ "cronograma_versao_recurso", "cvr_fk_id_company" },
			{ "cronograma_versao_tarefa", "cvt_fk_id_company" },
			{ "desenho_tecnico", "desenho_fk_id_company" },
			{ "dispositivo", "di_fk_id_company" },
			{ "dispositivo_entrada", "de_fk_id_company" },
			{ "familia_maquina", "fmaq_fk_id_company" },
			{ "familia_produto", "fprod_fk_id_empresa" },
			{ "fornecedor", "for_fk_id_empresa" },
			{ "fornecedor_banco", "fba_fk_id_empresa" },
			{ "fornecedor_certificacao", "fce_fk_id_empresa" },
			{ "fornecedor_endereco", "fen_fk_id_empresa" },
			{ "grafico_regra_vazio", "grv_id_empresa" },
			{ "grupo_acesso", "ga_fk_id_company" },
			{ "grupo_funcional", "gf_fk_id_company" },
			{ "grupo_funcional_usuario", "gfu_fk_id_company" },
			{ "historico_vinculo", "hv_fk_id_company" },
			{ "incoterm", "inc_fk_id_empresa" },
			{ "lista_arquivo", "la_fk_id_company" },
			{ "lista_arquivo_item", "lai_fk_id_company" },
			{ "login_empresa", "logemp_fk_id_empresa" },
			{ "login_password", "lp_fk_id_company" },
			{ "login_password_reset_senha", "lprs_fk_id_company" },
			{ "material_produto_fabricante", "mp_fk_id_empresa" },
			{ "moeda", "mo_fk_id_empresa" },
			{ "nome_label_codigo", "nlc_fk_id_company" },
			{ "orcamento", "orc_fk_id_empresa" },
			{ "orcamento_item", "ori_fk_id_company" },
			{ "ordem_compra", "oc_fk_id_empresa" },
			{ "ordem_compra2", "oc_fk_id_empresa" },
			{ "pais", "pai_fk_id_empresa" },
			{ "pais_traducao", "ptr_fk_id_empresa" },
			{ "perfil_alerta", "pa_fk_id_company" },
			{ "perfil_alerta_nivel", "pan_fk_id_company" },
			{ "pessoa", "pessoa_id_empresa" },
			{ "posto_acesso", "pa_fk_id_company" },
			{ "produto", "pdt_fk_id_company" },
			{ "produto_ordem_compra", "poc_fk_id_company" },
			{ "registro_dispositivo", "rd_id_empresa" },
			{ "role_permissao_posto", "rpp_id_company" },
			{ "role_permissao_sistema", "rps_id_company" },
			{ "setup_banco_dados", "sbd_fk_id_company" },
			{ "setup_dispositivo", "sd_fk_id_company" },
			{ "setup_dispositivo_item", "sdi_fk_id_company" },
			{ "setup_ftp", "sftp_fk_id_company" },
			{ "tarefa_cronograma", "tcr_fk_id_empresa" },
			{ "tipo_desenho", "tide_fk_id_company" },
			{ "tipo_maquina", "tima_fk_id_company" },
			{ "unidade", "uni_fk_id_empresa" }
		};

		/// <summary>
		/// Every table/column pair a guarded delete or link count may put into SQL text, written as
		/// "table.column". Lookup is Ordinal, so case, quotes and schema prefixes must match
		/// exactly: "Client.cli_id_client" or "public.client.cli_id_client" is rejected. Entries
		/// cover both primary keys (delete targets) and foreign-key columns (link counts and
		/// associated deletes).
		/// </summary>
		private static readonly HashSet<string> _colunasVinculoHomologadas = new HashSet<string>(StringComparer.Ordinal)
		{
			"client.cli_id_client",
			"familia_maquina.id_familia_maquina",
			"familia_produto.id_familia_produto",
			"tipo_maquina.id_tipo_maquina",
			"tipo_desenho.id_tipo_desenho",
			"material_produto_fabricante.id_material_produto_fabricante",
			"area_acesso.id_area_acesso",
			"grupo_acesso.id_grupo_acesso",
			"posto_acesso.id_posto_acesso",
			"ordem_compra.id_ordem_compra",
			"arquivo.id_arquivo",
			"codigo_produto.cp_id_codigo_produto",
			"login_password.id_login_password",
			"ordem_compra.oc_fk_id_empresa",
			"codigo_produto.cp_fk_id_company",
			"arquivo.arquivo_fk_id_company",
			"codigo_produto.cp_fk_id_cliente",
			"arquivo.arquivo_fk_id_cliente",
			"desenho_tecnico.desenho_fk_id_cliente",
			"ordem_compra.oc_id_cliente",
			"ordem_compra2.oc_id_cliente",
			"produto.pdt_id_cliente",
			"codigo_produto.cp_fk_id_familia_maquina",
			"arquivo.arquivo_fk_id_familia_maquina",
			"desenho_tecnico.desenho_fk_id_familia_maquina",
			"codigo_produto.cp_fk_id_familia_produto",
			"arquivo.arquivo_fk_id_familia_produto",
			"desenho_tecnico.desenho_fk_id_familia_produto",
			"codigo_produto.cp_fk_id_tipo_maquina",
			"arquivo.arquivo_fk_id_tipo_maquina",
			"desenho_tecnico.desenho_fk_id_tipo_maquina",
			"arquivo.arquivo_fk_id_tipo_arquivo",
			"desenho_tecnico.desenho_fk_id_tipo_desenho",
			"arquivo.arquivo_fk_id_material_produto_fabricante",
			"desenho_tecnico.desenho_fk_id_material_produto_fabricante",
			"produto_ordem_compra.poc_fk_id_material_produto_fabricante",
			"produto.pdt_id_material_produto_fabricante",
			"login_password.lp_fk_id_area_acesso",
			"registro_dispositivo.rd_id_area_acesso",
			"login_password.lp_fk_id_grupo_acesso",
			"registro_dispositivo.rd_id_grupo_acesso",
			"login_password.lp_fk_id_posto_acesso",
			"registro_dispositivo.rd_id_posto_acesso",
			"arquivo.arquivo_fk_id_codigo_produto",
			"desenho_tecnico.desenho_fk_id_codigo_produto",
			"produto_ordem_compra.poc_fk_id_codigo_produto",
			"registro_dispositivo.rd_id_codigo_produto",
			"produto_ordem_compra.poc_fk_id_ordem_compra",
			"registro_dispositivo.rd_id_ordem_compra",
			"ordem_compra.oc_id_arquivo",
			"produto_ordem_compra.poc_id_arquivo_geral",
			"produto_ordem_compra.poc_id_arquivo_individual",
			"arquivo.arquivo_fk_id_login_senha",
			"arquivo.arquivo_fk_id_autor",
			"arquivo.arquivo_fk_id_revisado_por",
			"arquivo.arquivo_fk_id_aprovado_por",
			"desenho_tecnico.desenho_fk_id_login_senha",
			"desenho_tecnico.desenho_fk_id_autor",
			"desenho_tecnico.desenho_fk_id_revisado_por",
			"desenho_tecnico.desenho_fk_id_aprovado_por",
			"codigo_produto.cp_fk_id_login_password",
			"ordem_compra.oc_id_login_password",
			"ordem_compra2.oc_id_login_password",
			"produto_ordem_compra.poc_fk_id_login_password",
			"client.cli_fk_id_login_password",
			"familia_maquina.fmaq_fk_id_login_password",
			"familia_produto.fprod_id_login_senha",
			"tipo_maquina.tima_fk_id_login_senha",
			"tipo_desenho.tide_id_client",
			"material_produto_fabricante.mp_id_login_senha",
			"area_acesso.aa_fk_id_login_password",
			"grupo_acesso.ga_fk_id_login_password",
			"posto_acesso.pa_fk_id_login_password",
			"setup_ftp.sftp_fk_id_login_password",
			"setup_banco_dados.sbd_fk_id_login_password",
			"nome_label_codigo.nlc_fk_id_login_password",
			"role_permissao_sistema.rps_id_login_password",
			"role_permissao_posto.rpp_id_login_password",
			"grupo_funcional.gf_id_usuario",
			"grupo_funcional_usuario.gfu_fk_id_login_password",
			"grupo_funcional_usuario.gfu_id_usuario",
			"company.fk_cpn_id_login_password",
			"ativa_software.kas_id_login_password",
			"sia_controle_acesso_usuario.sca_id_login_password",
			"role_permissao_posto.rpp_id_area_acesso",
			"role_permissao_posto.rpp_id_posto_acesso",
			"role_permissao_sistema.rps_id_grupo_acesso",
			"pessoa.fk_pessoa_id_login_password",
			"login_empresa.logemp_fk_id_login_password",
			"login_password_reset_senha.lprs_fk_id_login_password",
			"grupo_funcional.id_grupo_funcional",
			"arquivo_grupo_funcional.agf_fk_id_grupo_funcional",
			"grupo_funcional_usuario.gfu_fk_id_grupo_funcional",
			"arquivo_grupo_funcional.agf_fk_id_usuario",
			"arquivo_aprovacao_ciclo.aac_fk_id_arquivo",
			"arquivo_aprovacao_grupo.aag_fk_id_grupo_funcional",
			"arquivo_aprovacao_processo.aap_fk_id_solicitante",
			"arquivo_aprovacao_processo.aap_fk_id_executor_cancelamento",
			"arquivo_aprovacao_ciclo.aac_fk_id_criador",
			"arquivo_aprovacao_responsabilidade.aar_fk_id_usuario",
			"arquivo_aprovacao_responsabilidade.aar_fk_id_executor_substituicao",
			"arquivo_aprovacao_interacao.aai_fk_id_usuario",
			"arquivo_notificacao.an_fk_id_usuario",
			"tarefa_cronograma.id_tarefa_cronograma",
			"lista_arquivo.id_lista_arquivo",
			"lista_arquivo_item.lai_fk_id_lista_arquivo",
			"arquivo.arquivo_fk_id_lista_arquivo",
			"pais.id_pais",
			"fornecedor.id_fornecedor",
			"fornecedor_endereco.id_fornecedor_endereco",
			"fornecedor_banco.id_fornecedor_banco",
			"fornecedor_certificacao.id_fornecedor_certificacao",
			"fornecedor_endereco.fen_fk_id_fornecedor",
			"fornecedor_banco.fba_fk_id_fornecedor",
			"fornecedor_certificacao.fce_fk_id_fornecedor",
			"pessoa.pessoa_fk_id_fornecedor",
			"pais_traducao.ptr_fk_id_pais",
			"fornecedor.for_fk_id_pais_constituicao",
			"fornecedor_endereco.fen_fk_id_pais",
			"fornecedor_banco.fba_fk_id_pais_banco",
			"fornecedor_certificacao.fce_fk_id_pais_emissao",
			"moeda.id_moeda",
			"incoterm.id_incoterm",
			"unidade.id_unidade",
			"produto_ordem_compra.id_produto_ordem_compra",
			"produto_ordem_compra.poc_fk_id_company",
			"orcamento.orc_fk_id_moeda",
			"cliente_info_auxiliar.cia_fk_id_moeda",
			"fornecedor.for_fk_id_moeda",
			"fornecedor_banco.fba_fk_id_moeda",
			"orcamento.orc_fk_id_incoterm",
			"cliente_info_auxiliar.cia_fk_id_incoterm",
			"fornecedor.for_fk_id_incoterm",
			"orcamento_item.ori_fk_id_unidade",
			"cronograma.crg_fk_id_ordem_compra",
			"cronograma.crg_fk_id_produto_ordem_compra",
			"cotizacao_diario.cdi_fk_id_ordem_compra",
			"cotizacao_diario.cdi_fk_id_produto_ordem_compra",
			"produto_ordem_compra.poc_fk_id_fornecedor"
		};

		private static readonly Dictionary<string, string> _consultasEspeciaisVinculos = new Dictionary<string, string>(StringComparer.Ordinal)
		{
			{ "registro_dispositivo.rd_id_arquivo(texto)", "SELECT COUNT(*) FROM registro_dispositivo WHERE rd_id_arquivo = CAST(@id AS TEXT)" },
			{ "pacoteInfoDesgaste.pid_id_arquivo_projeto_software(texto)", "SELECT COUNT(*) FROM \"pacoteInfoDesgaste\" WHERE pid_id_arquivo_projeto_software = CAST(@id AS TEXT)" },
			{ "pacoteInfoDesgaste.pid_codigo_produto(codigos)", "SELECT COUNT(*) FROM \"pacoteInfoDesgaste\" WHERE COALESCE(pid_codigo_produto,'') <> '' AND pid_codigo_produto IN (SELECT c FROM (SELECT cp_codigo_produto_1 AS c FROM codigo_produto WHERE cp_id_codigo_produto = @id UNION SELECT cp_codigo_produto_2 FROM codigo_produto WHERE cp_id_codigo_produto = @id UNION SELECT cp_codigo_produto_3 FROM codigo_produto WHERE cp_id_codigo_produto = @id UNION SELECT cp_codigo_produto_4 FROM codigo_produto WHERE cp_id_codigo_produto = @id UNION SELECT cp_codigo_produto_5 FROM codigo_produto WHERE cp_id_codigo_produto = @id) t WHERE c IS NOT NULL AND c <> '')" },
			{ "pessoa.pessoa_id_login_senha(registrador)", "SELECT COUNT(*) FROM pessoa WHERE pessoa_id_login_senha = @id AND fk_pessoa_id_login_password != @id" }
		};

		/// <summary>Devuelve predicado SQL "&lt;col&gt; = @idEmpresaLogada" correcto para la tabla, o "" si la tabla no se reconoce.</summary>
		private static string f_FiltroEmpresaDaTabela(string tabela)
		{
			// Null or blank names get no company predicate. The same happens for any name not in
			// the map, so callers get an unfiltered statement for unknown tables.
			if (string.IsNullOrWhiteSpace(tabela)) return "";
			// Keys are bare table names, compared without regard to case. Surrounding spaces and
			// double quotes are stripped first, so "\"Client\"" finds client. For "client" the
			// result is " AND cli_fk_empresa = @idEmpresaLogada".
			string normalizada = tabela.Trim().Trim('"');
			if (s_ColunaEmpresaPorTabela.TryGetValue(normalizada, out string coluna))
				return " AND " + coluna + " = @idEmpresaLogada";
			return "";
		}

		private static void f_AdicionarParametroEmpresa(NpgsqlCommand comando, string filtroEmpresa)
		{
			if (!string.IsNullOrEmpty(filtroEmpresa))
				comando.Parameters.AddWithValue("@idEmpresaLogada", id_empresaUsuarioLogado);
		}

		#region CRUD
		/// <summary>
		/// Lists start empty and each wrapper is created once per instance. Every method later
		/// borrows a connection from these wrappers.
		/// </summary>
		public complexClass()
		{
			vGetSetParteSistema = new List<GetSetGlobal>();

			mConexionSIAControle = new ConexionNpgsqlPostgreControle();

			vGetSetPosto = new List<GetSetGlobal>();
			vGetSetAreaAcesso = new List<GetSetGlobal>();
			vGetSetLableCodigo = new List<GetSetGlobal>();
			mConexion = new ConexionNpgsqlPostgreSQL();
		}
		/// <summary>
		/// Reads the label-name configuration of the given company into vGetSetLableCodigo. Only
		/// rows whose ativo flag casts to 1 and excluir flag casts to 0 are kept. The list is
		/// returned even after a database error, holding whatever rows were read before it.
		/// </summary>
		public List<GetSetGlobal> f_BuscaConfiguraNomeLableCodProd(int idEmpresa)
		{
			// The value 0 named ativo is bound to @excluir and ativar (1) to @ativar, so the
			// filter means "active and not deleted".
			int ativo = 0;
			int ativar = 1;
			int contar = 0;
			string stSQL;
			NpgsqlDataReader Result = null;

			stSQL = "SELECT  nome_label_codigo.id_nome_label_codigo,  nome_label_codigo.nlc_nome_1,  nome_label_codigo.nlc_nome_2,  nome_label_codigo.nlc_nome_3,  nome_label_codigo.nlc_nome_4,  nome_label_codigo.nlc_nome_5,  nome_label_codigo.nlc_nome_6,  nome_label_codigo.nlc_comentario,  nome_label_codigo.nlc_ativo,  nome_label_codigo.nlc_excluir,  nome_label_codigo.nlc_fk_id_login_password,  nome_label_codigo.nlc_fk_id_company  FROM nome_label_codigo ";
			try
			{
				// The company id is written into the text as a quoted literal; PostgreSQL converts
				// the quoted number to the column's type. It uses the idEmpresa argument, not the
				// logged-in company global used by the other lookups.
				stSQL = stSQL + "WHERE CAST(nome_label_codigo.nlc_ativo AS INTEGER) = @ativar AND CAST(nome_label_codigo.nlc_excluir AS INTEGER) = @excluir AND nome_label_codigo.nlc_fk_id_company = '" + idEmpresa.ToString() + "'";
				var comando = new NpgsqlCommand(stSQL.ToString())
				{
					Connection = mConexion.getConexionPostgreSQL(),
					Parameters ={
					new NpgsqlParameter("@excluir", ativo),
					new NpgsqlParameter("@ativar", ativar)}
				};
				Result = comando.ExecuteReader();

				GetSetGlobal v_GetSetGlobal;
				// Ordinals are looked up once before the loop so each row is read by index.
				// GetOrdinal throws if the SELECT list stops naming a column.
				int coluna_id_nome_label_codigo = Result.GetOrdinal("id_nome_label_codigo");
				int coluna_nlc_nome_1 = Result.GetOrdinal("nlc_nome_1");
				int coluna_nlc_nome_2 = Result.GetOrdinal("nlc_nome_2");
				int coluna_nlc_nome_3 = Result.GetOrdinal("nlc_nome_3");
				int coluna_nlc_nome_4 = Result.GetOrdinal("nlc_nome_4");
				int coluna_nlc_nome_5 = Result.GetOrdinal("nlc_nome_5");
				int coluna_nlc_nome_6 = Result.GetOrdinal("nlc_nome_6");
				int coluna_nlc_comentario = Result.GetOrdinal("nlc_comentario");
				int coluna_nlc_ativo = Result.GetOrdinal("nlc_ativo");
				int coluna_nlc_excluir = Result.GetOrdinal("nlc_excluir");
				int coluna_nlc_fk_id_login_password = Result.GetOrdinal("nlc_fk_id_login_password");
				int coluna_nlc_fk_id_company = Result.GetOrdinal("nlc_fk_id_company");
				while (Result.Read())
				{
					contar++;

					v_GetSetGlobal = new GetSetGlobal();

					v_GetSetGlobal.id_nome_label_codigo = Result.GetInt32(coluna_id_nome_label_codigo);
					// GetString needs non-NULL text. A NULL name or comment throws
					// InvalidCastException, which the NpgsqlException handler below does not
					// catch, although finally still closes the connection.
					v_GetSetGlobal.nlc_nome_1 = Result.GetString(coluna_nlc_nome_1);
					v_GetSetGlobal.nlc_nome_2 = Result.GetString(coluna_nlc_nome_2);
					v_GetSetGlobal.nlc_nome_3 = Result.GetString(coluna_nlc_nome_3);
					v_GetSetGlobal.nlc_nome_4 = Result.GetString(coluna_nlc_nome_4);
					v_GetSetGlobal.nlc_nome_5 = Result.GetString(coluna_nlc_nome_5);
					v_GetSetGlobal.nlc_nome_6 = Result.GetString(coluna_nlc_nome_6);
					v_GetSetGlobal.nlc_comentario = Result.GetString(coluna_nlc_comentario);
					// Flags and ids go through GetValue and Convert.ToInt32, so any type Convert
					// accepts works: a boolean true becomes 1 and the text "0" becomes 0.
					v_GetSetGlobal.nlc_ativo = Convert.ToInt32(Result.GetValue(coluna_nlc_ativo));
					v_GetSetGlobal.nlc_excluir = Convert.ToInt32(Result.GetValue(coluna_nlc_excluir));
					v_GetSetGlobal.nlc_fk_id_login_password = Convert.ToInt32(Result.GetValue(coluna_nlc_fk_id_login_password));
					v_GetSetGlobal.nlc_fk_id_company = Convert.ToInt32(Result.GetValue(coluna_nlc_fk_id_company));
					vGetSetLableCodigo.Add(v_GetSetGlobal);
				}
				// The reader is closed before finally closes the connection. On an exception the
				// reader is left to that connection close.
				Result.Close();
			}
			catch (NpgsqlException erro)
			{
				ErroHelper.Mostrar(erro);
			}
			finally
			{
				// Runs on success and on error, so each call leaves the connection closed.
				mConexion.closeConexionPostgreSQL();
			}
			return vGetSetLableCodigo;
		}

		/// <summary>
		/// Reads active, not-deleted system parts of the logged-in company from the control
		/// database, ordered by sps_sequencia. The list order therefore follows the configured
		/// sequence rather than the id.
		/// </summary>
		public List<GetSetGlobal> f_BuscaParteSistema()
		{
			int ativo = 0;
			int ativar = 1;
			string stSQL;
			NpgsqlDataReader Result = null;

			// The company comes from the global id_empresaUsuarioLogado, written into the text as
			// a quoted literal.
			stSQL = "SELECT sia_parte_sistema.id_sia_parte_sistema, sia_parte_sistema.sps_nome, sia_parte_sistema.sps_comentario FROM sia_parte_sistema WHERE CAST(sia_parte_sistema.sps_ativo AS INTEGER) = @ativar AND CAST(sia_parte_sistema.sps_excluir AS INTEGER) = @excluir AND sia_parte_sistema.sps_fk_id_company = '" + id_empresaUsuarioLogado.ToString() + "' ORDER BY sia_parte_sistema.sps_sequencia ASC";
			try
			{
				var comando = new NpgsqlCommand(stSQL.ToString())
				{
					Connection = mConexionSIAControle.getConexionPostgreControle(),
					Parameters ={
					new NpgsqlParameter("@excluir", ativo),
					new NpgsqlParameter("@ativar", ativar)}
				};
				Result = comando.ExecuteReader();

				GetSetGlobal v_GetSetGlobal;
				int coluna_id_sia_parte_sistema = Result.GetOrdinal("id_sia_parte_sistema");
				int coluna_sps_nome = Result.GetOrdinal("sps_nome");
				int coluna_sps_comentario = Result.GetOrdinal("sps_comentario");
				while (Result.Read())
				{
					v_GetSetGlobal = new GetSetGlobal();
					// Id read through GetValue and Convert, so integer or numeric column types
					// both work. Name and comment must be non-NULL for GetString.
					v_GetSetGlobal.id_sia_parte_sistema = Convert.ToInt32(Result.GetValue(coluna_id_sia_parte_sistema));
					v_GetSetGlobal.sps_nome = Result.GetString(coluna_sps_nome);
					v_GetSetGlobal.sps_comentario = Result.GetString(coluna_sps_comentario);
					vGetSetParteSistema.Add(v_GetSetGlobal);
				}
				Result.Close();
			}
			catch (NpgsqlException erro)
			{
				ErroHelper.Mostrar(erro);
			}
			finally
			{
				// Closes the control connection, not mConexion, because this method opened the
				// control one.
				mConexionSIAControle.closeConexionPostgreControle();
			}
			return vGetSetParteSistema;
		}

		/// <summary>
		/// Reads active, not-deleted access areas of the logged-in company, ordered by id. The rows
		/// are added to vGetSetAreaAcesso and the same list object is returned.
		/// </summary>
		public List<GetSetGlobal> f_BuscaAreaAcesso()
		{
			int ativo = 0;
			int ativar = 1;
			string stSQL;
			NpgsqlDataReader Result = null;
			stSQL = "SELECT aa.id_area_acesso, aa.aa_nome, aa.aa_comentario FROM area_acesso aa WHERE CAST(aa.aa_ativo AS INTEGER) = @ativar AND CAST(aa.aa_excluir AS INTEGER) = @excluir AND aa.aa_fk_id_company = '" + id_empresaUsuarioLogado.ToString() + "' ORDER BY aa.id_area_acesso ASC";
			try
			{
				var comando = new NpgsqlCommand(stSQL.ToString())
				{
					Connection = mConexion.getConexionPostgreSQL(),
					Parameters =
					{
						new NpgsqlParameter("@excluir", ativo),
						new NpgsqlParameter("@ativar", ativar)
					}
				};
				Result = comando.ExecuteReader();

				GetSetGlobal v_GetSetGlobal;
				int coluna_id_area_acesso = Result.GetOrdinal("id_area_acesso");
				int coluna_nome = Result.GetOrdinal("aa_nome");
				int coluna_aa_comentario = Result.GetOrdinal("aa_comentario");
				while (Result.Read())
				{
					v_GetSetGlobal = new GetSetGlobal();
					v_GetSetGlobal.id_area_acesso = Convert.ToInt32(Result.GetValue(coluna_id_area_acesso));
					v_GetSetGlobal.aa_nome = Result.GetString(coluna_nome);
					v_GetSetGlobal.aa_comentario = Result.GetString(coluna_aa_comentario);
					// GetString on aa_nome or aa_comentario needs non-NULL values. Otherwise the
					// exception is not an NpgsqlException and leaves the method.
					vGetSetAreaAcesso.Add(v_GetSetGlobal);
				}
				Result.Close();
			}
			catch (NpgsqlException erro)
			{
				ErroHelper.Mostrar(erro);
			}
			finally
			{
				mConexion.closeConexionPostgreSQL();
			}
			return vGetSetAreaAcesso;
		}

		/// <summary>
		/// Reads active, not-deleted access posts of the logged-in company, ordered by id, into
		/// vGetSetPosto.
		/// </summary>
		public List<GetSetGlobal> f_BuscaPosto()
		{
			int ativo = 0;
			int ativar = 1;
			string stSQL;
			NpgsqlDataReader Result = null;

			stSQL = "SELECT pa.id_posto_acesso, pa.pa_nome, pa.pa_comentario FROM posto_acesso pa WHERE CAST(pa.pa_ativo AS INTEGER) = @ativar AND CAST(pa.pa_excluir AS INTEGER) = @excluir AND pa.pa_fk_id_company = '" + id_empresaUsuarioLogado.ToString() + "' ORDER BY pa.id_posto_acesso ASC";
			try
			{
				var comando = new NpgsqlCommand(stSQL.ToString())
				{
					Connection = mConexion.getConexionPostgreSQL(),
					Parameters ={
					new NpgsqlParameter("@excluir", ativo),
					new NpgsqlParameter("@ativar", ativar)}
				};
				Result = comando.ExecuteReader();

				GetSetGlobal v_GetSetGlobal;
				// The post columns are read into the same ordinals and GetSetGlobal properties the
				// system-part lookup uses. Callers must read the post id from id_sia_parte_sistema
				// and its name and comment from sps_nome and sps_comentario.
				int coluna_id_sia_parte_sistema = Result.GetOrdinal("id_posto_acesso");
				int coluna_sps_nome = Result.GetOrdinal("pa_nome");
				int coluna_sps_comentario = Result.GetOrdinal("pa_comentario");
				while (Result.Read())
				{
					v_GetSetGlobal = new GetSetGlobal();
					v_GetSetGlobal.id_sia_parte_sistema = Convert.ToInt32(Result.GetValue(coluna_id_sia_parte_sistema));
					v_GetSetGlobal.sps_nome = Result.GetString(coluna_sps_nome);
					v_GetSetGlobal.sps_comentario = Result.GetString(coluna_sps_comentario);
					vGetSetPosto.Add(v_GetSetGlobal);
				}
				Result.Close();
			}
			catch (NpgsqlException erro)
			{
				ErroHelper.Mostrar(erro);
			}
			finally
			{
				mConexion.closeConexionPostgreSQL();
			}
			return vGetSetPosto;
		}

		/// <summary>
		/// Sends one plain-text message through the host in the "SmtpHost" app setting. The sender
		/// address also serves as the SMTP login name, and SSL is always enabled. A success box is
		/// shown after sending, and any exception is shown through ErroHelper and not rethrown, so
		/// the awaiting caller cannot tell success from failure.
		/// </summary>
		public async Task enviaEmailIndividualAsync(int port, string from, string toAddress, string subject, string content, string password)
		{
			try
			{
				MailMessage mailMessage = new MailMessage();
				SmtpClient smtpClient = new SmtpClient(System.Configuration.ConfigurationManager.AppSettings["SmtpHost"]); // Exemplo, configure conforme necessário

				mailMessage.From = new MailAddress(from);
				// MailAddressCollection.Add parses its string, so a comma-separated list of
				// addresses also works here.
				mailMessage.To.Add(toAddress);
				mailMessage.Subject = subject;
				mailMessage.Body = content;

				smtpClient.Port = port;
				smtpClient.Credentials = new NetworkCredential(from, password);
				smtpClient.EnableSsl = true;

				await smtpClient.SendMailAsync(mailMessage);
				MessageBox.Show(LanguageManager.T("SIA_1697700325728:Email e-mail enviado com sucesso!"));
			}
			catch (Exception ex)
			{
				ErroHelper.Mostrar(ex);
			}
		}

		/// <summary>
		/// Like the single-recipient version, but every address goes into To, so recipients see one
		/// another. The using blocks dispose the message and the client after sending.
		/// </summary>
		public async Task enviaEmailMultiploAsync(int port, string from, List<string> toAddresses, string subject, string content, string password)
		{
			try
			{
				using (MailMessage mailMessage = new MailMessage())
				using (SmtpClient smtpClient = new SmtpClient(System.Configuration.ConfigurationManager.AppSettings["SmtpHost"]))
				{
					mailMessage.From = new MailAddress(from);
					// A null list throws here. That exception reaches the general catch and is
					// shown as unexpected.
					foreach (var address in toAddresses)
					{
						mailMessage.To.Add(address);
					}
					mailMessage.Subject = subject;
					mailMessage.Body = content;

					smtpClient.Port = port;
					smtpClient.Credentials = new NetworkCredential(from, password);
					smtpClient.EnableSsl = true;
					await smtpClient.SendMailAsync(mailMessage);

					MessageBox.Show(LanguageManager.T("SIA_1697700325728:Email e-mail enviado com sucesso!"));
				}
			}
			catch (SmtpFailedRecipientException ex)
			{
				ErroHelper.Mostrar(ex, "Falha ao enviar o e-mail ao destinatário");
			}
			catch (SmtpException ex)
			{
				ErroHelper.Mostrar(ex, "Falha ao enviar e-mail. Verifique as configurações de servidor. Erro");
			}
			catch (Exception ex)
			{
				ErroHelper.Mostrar(ex, "Erro inesperado");
			}

		}

		/// <summary>
		/// Same sending path as enviaEmailMultiploAsync, with an optional file attachment. When a
		/// path is given but the file does not exist, a warning is shown and the mail is sent
		/// without it. An empty path sends without a warning.
		/// </summary>
		public async Task enviaEmailMultiploComAnexoAsync(int port, string from, List<string> toAddresses, string subject, string content, string password, string attachmentPath)
		{
			try
			{
				using (MailMessage mailMessage = new MailMessage())
				using (SmtpClient smtpClient = new SmtpClient(System.Configuration.ConfigurationManager.AppSettings["SmtpHost"]))
				{
					mailMessage.From = new MailAddress(from);
					foreach (var address in toAddresses)
					{
						mailMessage.To.Add(address);
					}
					mailMessage.Subject = subject;
					mailMessage.Body = content;

					if (!string.IsNullOrEmpty(attachmentPath) && System.IO.File.Exists(attachmentPath))
					{
						// The attachment is added to the message, so disposing the message at the
						// end of the using also releases the file handle.
						Attachment attachment = new Attachment(attachmentPath);
						mailMessage.Attachments.Add(attachment);
					}
					else if (!string.IsNullOrEmpty(attachmentPath))
					{
						MessageBox.Show(string.Format(LanguageManager.T("SIA_1699536995058:Arquivo {0} não encontrado. O email será enviado sem o anexo."), attachmentPath), LanguageManager.T("mb_fd31153a9a"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}

					smtpClient.Port = port;
					smtpClient.Credentials = new NetworkCredential(from, password);
					smtpClient.EnableSsl = true;
					await smtpClient.SendMailAsync(mailMessage);

					MessageBox.Show(LanguageManager.T("SIA_1697700325728:Email e-mail enviado com sucesso!"));
				}
			}
			catch (SmtpFailedRecipientException ex)
			{
				ErroHelper.Mostrar(ex, "Falha ao enviar o e-mail ao destinatário");
			}
			catch (SmtpException ex)
			{
				ErroHelper.Mostrar(ex, "Falha ao enviar e-mail. Verifique as configurações de servidor. Erro");
			}
			catch (Exception ex)
			{
				ErroHelper.Mostrar(ex, "Erro inesperado");
			}
		}

		// Envio dirigido a destinatarios con copia oculta (ej. notificacion de liberacion de revision/aprobacion de comentarios),
		// que no quedan visibles entre si. Lanza la SmtpException que corresponda para que el llamador trate el fallo de envio.
		public async Task enviaEmailMultiploBccAsync(int port, string from, List<string> bccAddresses, string subject, string content, string password)
		{
			// Unlike the other senders, this one shows no message box and rethrows SMTP failures
			// after logging them, so the caller decides what to report. Other exception types, for
			// example from a null list or a malformed address, propagate without being logged
			// here.
			try
			{
				using (MailMessage mailMessage = new MailMessage())
				using (SmtpClient smtpClient = new SmtpClient(System.Configuration.ConfigurationManager.AppSettings["SmtpHost"]))
				{
					mailMessage.From = new MailAddress(from);
					foreach (var address in bccAddresses)
					{
						// Addresses go only into Bcc. The message therefore has no To header and
						// recipients do not see one another.
						mailMessage.Bcc.Add(address);
					}
					mailMessage.Subject = subject;
					mailMessage.Body = content;
					// Fuerza UTF-8 tambien en el Subject: si se deja el default de
					// System.Net.Mail (Latin-1), los caracteres fuera de ese rango saldrian como '?'.
					mailMessage.SubjectEncoding = System.Text.Encoding.UTF8;
					// The body gets UTF-8 as well, for the same reason as the subject.
					mailMessage.BodyEncoding = System.Text.Encoding.UTF8;

					smtpClient.Port = port;
					smtpClient.Credentials = new NetworkCredential(from, password);
					smtpClient.EnableSsl = true;
					await smtpClient.SendMailAsync(mailMessage);
				}
			}
			catch (SmtpFailedRecipientsException ex)
			{
				// Envio aceptado por el servidor pero rechazado para uno/varios destinatarios concretos:
				// se registra cada InnerException para saber a quien llego realmente y a quien no.
				foreach (SmtpFailedRecipientException failedRecipient in ex.InnerExceptions)
				{
					// One log entry per rejected recipient, naming the address. The catch must
					// precede the SmtpException one because SmtpFailedRecipientsException derives
					// from SmtpException.
					ErroHelper.Registrar(failedRecipient, "Falha ao enviar notificacion de liberacion al destinatario: " + failedRecipient.FailedRecipient);
				}
				// A bare throw keeps the original stack trace for the caller.
				throw;
			}
			catch (SmtpException ex)
			{
				ErroHelper.Registrar(ex, "Falha ao enviar e-mail (Bcc). Verifique as configuracoes de servidor");
				throw;
			}
		}

		public int contaExistencia(string tabela, List<Tuple<string, string, object>> filtros)
		{
			string sql = "SELECT COUNT(*) FROM " + tabela;

			// Adiciona a cláusula WHERE se houver filtros
			if (filtros != null && filtros.Count > 0)
			{
				sql += " WHERE ";
				for (int i = 0; i < filtros.Count; i++)
				{
					if (i > 0)
					{
						sql += " AND ";
					}
					sql += $"{filtros[i].Item1} {filtros[i].Item2} @valor{i}";
				}
			}

			int count = 0;
			try
			{
				var comando = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());

				// The null check sits in the loop condition, so a null filter list binds nothing
				// and the unfiltered count runs.
				for (int i = 0; filtros != null && i < filtros.Count; i++)
				{
					comando.Parameters.AddWithValue($"@valor{i}", filtros[i].Item3);
				}

				// PostgreSQL returns COUNT(*) as bigint, so Convert narrows it to int. After a
				// database error count stays 0, so the caller cannot tell "no rows" from "query
				// failed".
				count = Convert.ToInt32(comando.ExecuteScalar());
			}
			catch (NpgsqlException erro)
			{
				ErroHelper.Mostrar(erro, "Erro ao consultar o banco de dados");
			}
			finally
			{
				mConexion.closeConexionPostgreSQL();
			}

			Console.WriteLine($"count: {count}");
			return count;
		}


		/// <summary>
		/// Same statement building and binding as contaExistencia, reduced to count &gt; 0. A
		/// failed query returns false.
		/// </summary>
		public bool verificaExistencia(string tabela, List<Tuple<string, string, object>> filtros)
		{
			string sql = "SELECT COUNT(*) FROM " + tabela;

			// Adiciona a cláusula WHERE se houver filtros
			if (filtros != null && filtros.Count > 0)
			{
				sql += " WHERE ";
				for (int i = 0; i < filtros.Count; i++)
				{
					if (i > 0)
					{
						sql += " AND ";
					}
					sql += $"{filtros[i].Item1} {filtros[i].Item2} @valor{i}";
				}
			}

			int count = 0;
			try
			{
				var comando = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());

				for (int i = 0; filtros != null && i < filtros.Count; i++)
				{
					comando.Parameters.AddWithValue($"@valor{i}", filtros[i].Item3);
				}

				count = Convert.ToInt32(comando.ExecuteScalar());
			}
			catch (NpgsqlException erro)
			{
				ErroHelper.Mostrar(erro, "Erro ao consultar o banco de dados");
			}
			finally
			{
				mConexion.closeConexionPostgreSQL();
			}

			Console.WriteLine($"count: {count}");
			return count > 0;
		}
		public bool fa_EntidadeExiste(string tabela, List<Tuple<string, string, string>> filtros)
		{
			string sql = "SELECT COUNT(*) FROM " + tabela;

			// Adiciona a cláusula WHERE se houver filtros
			if (filtros != null && filtros.Count > 0)
			{
				sql += " WHERE ";
				for (int i = 0; i < filtros.Count; i++)
				{
					if (i > 0)
					{
						sql += " AND ";
					}
					sql += i == 0
						? $"f_norm_texto({filtros[i].Item1}) {filtros[i].Item2} f_norm_texto(@valor{i})"
						: $"{filtros[i].Item1} {filtros[i].Item2} @valor{i}";
				}
			}

			int count = 0;
			try
			{
				var comando = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());

				for (int i = 0; filtros != null && i < filtros.Count; i++)
				{
					// Values arrive as strings and are sent with type Unknown, so the server
					// infers each parameter's type from the column it meets. The text "3" can thus
					// be compared against an integer column.
					comando.Parameters.Add(new NpgsqlParameter($"@valor{i}", NpgsqlTypes.NpgsqlDbType.Unknown)
					{
						Value = filtros[i].Item3
					});
				}

				count = Convert.ToInt32(comando.ExecuteScalar());
			}
			catch (NpgsqlException erro)
			{
				ErroHelper.Mostrar(erro, "Erro ao consultar o banco de dados 1");
			}
			finally
			{
				mConexion.closeConexionPostgreSQL();
			}

			Console.WriteLine($"count: {count}");
			return count > 0;
		}

		/// <summary>
		/// Near-duplicate check done in C#. filtros[0] is special: Item1 is the column to select
		/// and Item3 the value to compare by similarity, while its Item2 is not used. The remaining
		/// filters form an exact SQL WHERE. The method returns true on the first selected value
		/// similar to the given one. filtros must be non-null with at least one entry, because
		/// filtros[0] is read before any check.
		/// </summary>
		public bool fa_EntidadeExisteTesteLevenshtein(string tabela, List<Tuple<string, string, string>> filtros)
		{
			string sqlBase = "SELECT " + filtros[0].Item1 + " FROM " + tabela; // Primeira é a coluna a ser retornada

			// Adiciona a cláusula WHERE se houver filtros
			if (filtros != null && filtros.Count > 1) // Começa a partir do segundo filtro
			{
				sqlBase += " WHERE ";
				for (int i = 1; i < filtros.Count; i++) // Começa a partir do segundo filtro
				{
					if (i > 1)
					{
						sqlBase += " AND ";
					}
					// Parameter names start at @valor1 because index 0 is taken by the compared
					// column. For two extra filters the WHERE is "c1 op1 @valor1 AND c2 op2
					// @valor2".
					sqlBase += $"{filtros[i].Item1} {filtros[i].Item2} @valor{i}";
				}
			}


			try
			{
				var comando = new NpgsqlCommand(sqlBase, mConexion.getConexionPostgreSQL());

				for (int i = 1; i < filtros.Count; i++) // Começa a partir do segundo filtro
				{
					comando.Parameters.Add(new NpgsqlParameter($"@valor{i}", NpgsqlTypes.NpgsqlDbType.Unknown) // o servidor infere o tipo da coluna
					{
						Value = filtros[i].Item3
					});
				}

				var reader = comando.ExecuteReader();

				// The result column carries the plain column name, so filtros[0].Item1 must be an
				// unqualified name for GetOrdinal to find it.
				int ordinalColuna = reader.GetOrdinal(filtros[0].Item1);

				while (reader.Read())
				{
					// NULL values are skipped. The compared value itself must not be null, since
					// normalizarDado dereferences it.
					if (!reader.IsDBNull(ordinalColuna))
					{
						string valorBanco = normalizarDado(reader.GetString(ordinalColuna));
						string valorComparado = normalizarDado(filtros[0].Item3); // O valor que você quer comparar

						if (valoresSimilares(valorComparado, valorBanco))
						{
							// Closes the reader before the early return. finally still closes the
							// connection.
							reader.Close();
							return true;
						}
					}
				}

				reader.Close();
			}
			catch (NpgsqlException erro)
			{
				ErroHelper.Mostrar(erro, "Erro ao consultar o banco de dados 2");
			}
			finally
			{
				mConexion.closeConexionPostgreSQL();
			}

			return false;
		}


		public bool fa_EntidadeExisteTesteLevenshtein___(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
		{
			string valorNormalizado = normalizarDado(valor);
			string sqlBase = $"SELECT {campo} FROM {tabela} WHERE {condicaoAdicional} = @valorCondicaoAdicional";
			try
			{
				var comando = new NpgsqlCommand(sqlBase, mConexion.getConexionPostgreSQL());
				comando.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);
				var reader = comando.ExecuteReader();
				while (reader.Read())
				{
					if (!reader.IsDBNull(reader.GetOrdinal(campo)))
					{
						string valorBanco = normalizarDado(reader.GetString(reader.GetOrdinal(campo)));
						if (valoresSimilares(valorNormalizado, valorBanco))
						{
							MessageBox.Show("Valor TRUE... FECHA BUSCA...");
							reader.Close();
							return true;
						}
					}
				}
				reader.Close();
			}
			catch (NpgsqlException erro)
			{
				ErroHelper.Mostrar(erro, "Erro ao consultar o banco de dados 3");
			}
			finally
			{
				mConexion.closeConexionPostgreSQL();
			}

			return false;
		}



		/// <summary>
		/// Two strings count as similar when their edit distance is strictly below the first
		/// string's length times the global g_FatorDistanciaLevenshtein. With a factor of 0.3,
		/// "acme" gives a limit of 1.2: "acmi" (distance 1) passes and "amce" (distance 2) does
		/// not. Only nome1 sets the limit, so argument order matters, and an empty nome1 never
		/// matches.
		/// </summary>
		private bool valoresSimilares(string nome1, string nome2)
		{
			double distancia = CalcularDistanciaLevenshtein(nome1, nome2);
			double distanciaMaxima = contaCaracteres(nome1) * g_FatorDistanciaLevenshtein; // Um exemplo de distância máxima baseada no comprimento do nome
			return distancia < distanciaMaxima;
		}


		private int contaCaracteres(string nome)
		{
			return nome.Length;
		}


		/// <summary>
		/// Case- and accent-insensitive form used before measuring distance. Trims, lower-cases
		/// with invariant rules, splits characters into base plus combining marks, drops the marks,
		/// then recomposes. "  São Paulo " becomes "sao paulo". The input must not be null.
		/// </summary>
		private string normalizarDado(string nome)
		{
			// Converte para minúsculo e remove todos os acentos
			var normalizedString = nome.Trim().ToLowerInvariant().Normalize(NormalizationForm.FormD);
			var stringBuilder = new StringBuilder(normalizedString.Length);

			foreach (var c in normalizedString)
			{
				if (char.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
				{
					stringBuilder.Append(c);
				}
			}

			return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
		}




		/// <summary>
		/// Classic dynamic-programming edit distance: d[i, j] is the number of single-character
		/// insertions, deletions or substitutions needed to turn the first i characters of s into
		/// the first j of t. "gato" to "pato" gives 1. An empty side returns the other's length
		/// directly. Memory grows with n times m.
		/// </summary>
		private double CalcularDistanciaLevenshtein(string s, string t)
		{
			int n = s.Length;
			int m = t.Length;
			int[,] d = new int[n + 1, m + 1];

			if (n == 0)
				return m;

			if (m == 0)
				return n;

			// The loop bodies are empty because the work is in the increment clause: d[i, 0] = i++
			// stores i, then advances it. This fills the first column with 0..n deletions and the
			// next loop fills the first row with 0..m insertions.
			for (int i = 0; i <= n; d[i, 0] = i++)
			{
			}

			for (int j = 0; j <= m; d[0, j] = j++)
			{
			}

			for (int i = 1; i <= n; i++)
			{
				for (int j = 1; j <= m; j++)
				{
					// Each cell takes the cheapest of deleting from s, inserting into s, or
					// substituting, where substituting is free when the two characters are equal.
					int cost = (t[j - 1] == s[i - 1]) ? 0 : 1;
					d[i, j] = Math.Min(
						Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1),
						d[i - 1, j - 1] + cost
					);
				}
			}

			return d[n, m];
		}


		/// <summary>
		/// Decides which CRUD toolbar buttons to show for one form. A button is visible only when
		/// both the form's row in g_MatrizRole and the area's row in g_MatrizRolePermissaoPosto are
		/// nonzero in its column. The area row index comes from ObterPosicaoRanking, so each call
		/// runs one database query.
		/// </summary>
		public GetSetGlobal getVisibilidadeBotoesCRUDSistema(int posicaoIDFomularioMatrizParteSistema, int posicaoColunaLeituraPermissaoSistema, int posicaoColunaLeituraPostoAcesso, int idAreaAcesso)
		{
			// identifica a linha da área de acesso logada no ranking
			int posicaoAreaAcesso = ObterPosicaoRanking(idAreaAcesso);

			// valor of Matrix array rolePermissaoPosto
			int permissaoDoPosto = 0;
			int permissaoDoSistema = 0;

			// número de elementos na matriz rolePermissaoPosto a partir da posição 2
			int numeroElementosds = 8;
			// número de elementos na matriz rolePermissao a partir da posição 2
			int numeroElementosPermissaodsa = 6;

			bool visibilidadeTSBbAdicinar = false;
			bool visibilidadeTSBAlterar = false;
			bool visibilidadeTSBExcluir = false;
			bool visibilidadeTSBExcluirPerm = false;
			bool visibilidadeTSBRecuperarExcluido = false;


			// Any missing matrix or out-of-range index returns all buttons hidden instead of
			// throwing. An unknown area id gives a position of -1 and ends here too.
			if (g_MatrizRolePermissaoPosto == null || g_MatrizRole == null ||
				posicaoAreaAcesso < 0 || posicaoAreaAcesso >= g_MatrizRolePermissaoPosto.GetLength(0) ||
				posicaoColunaLeituraPostoAcesso < 0 || posicaoColunaLeituraPostoAcesso >= g_MatrizRolePermissaoPosto.GetLength(1) ||
				posicaoIDFomularioMatrizParteSistema < 0 || posicaoIDFomularioMatrizParteSistema >= g_MatrizRole.GetLength(0) ||
				posicaoColunaLeituraPermissaoSistema < 0 || posicaoColunaLeituraPermissaoSistema >= g_MatrizRole.GetLength(1))
			{
				return new GetSetGlobal
				{
					visibilidadeTSBbAdicinar = false,
					visibilidadeTSBAlterar = false,
					visibilidadeTSBExcluir = false,
					visibilidadeTSBExcluirPerm = false,
					visibilidadeTSBRecuperarExcluido = false
				};
			}

			permissaoDoPosto = g_MatrizRolePermissaoPosto[posicaoAreaAcesso, posicaoColunaLeituraPostoAcesso];
			// The system permission at the requested column gates everything: when it is 0, every
			// button stays hidden without looking at the other columns.
			permissaoDoSistema = g_MatrizRole[posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema];

			if (permissaoDoSistema != 0)
			{
				int p = 0;
				int q = 0;
				// Walks posto columns 2 to 7, so the posto matrix needs at least eight columns.
				// Example: posto row columns 2..5 = 1,1,0,0 and role row columns 2..5 = 1,0,1,1
				// make Adicionar visible, and Alterar, Excluir and ExcluirPerm hidden.
				for (int i = 2; i < numeroElementosds; i++)
				{
					p = g_MatrizRolePermissaoPosto[posicaoAreaAcesso, i]; // matriz rolePermissaoPosto
					// q is refreshed only for columns 2 to 5, which are the only iterations that
					// set a button. The role matrix therefore needs at least six columns.
					if (i < numeroElementosPermissaodsa)
						q = g_MatrizRole[posicaoIDFomularioMatrizParteSistema, i]; // matriz rolePermissaoSistema

					if (i == 2)
					{
						if (p == 0 || q == 0)
						{
							visibilidadeTSBbAdicinar = false;
						}
						else
						{
							visibilidadeTSBbAdicinar = true;
						}

					}

					if (i == 3)
					{
						if (p == 0 || q == 0)
						{
							visibilidadeTSBAlterar = false;
						}
						else
						{
							visibilidadeTSBAlterar = true;
						}

					}

					if (i == 4)
					{
						if (p == 0 || q == 0)
						{
							visibilidadeTSBExcluir = false;
						}
						else
						{
							visibilidadeTSBExcluir = true;
						}
					}

					if (i == 5)
					{
						if (p == 0 || q == 0)
						{
							visibilidadeTSBExcluirPerm = false;
						}
						else
						{
							visibilidadeTSBExcluirPerm = true;
						}
					}
				}
				// tsbRecuperarExcluido usa a coluna 6 da matriz de sistema e a coluna 8 da matriz de posto
				if (g_MatrizRole.GetLength(1) > 6 && g_MatrizRolePermissaoPosto.GetLength(1) > 8)
				{
					int permissaoSistemaExcluido = g_MatrizRole[posicaoIDFomularioMatrizParteSistema, 6];
					int permissaoPostoExcluido = g_MatrizRolePermissaoPosto[posicaoAreaAcesso, 8];
					if (permissaoPostoExcluido == 0 || permissaoSistemaExcluido == 0)
						visibilidadeTSBRecuperarExcluido = false;
					else
						visibilidadeTSBRecuperarExcluido = true;
				}
			}
			else
			{
				visibilidadeTSBbAdicinar = false;
				visibilidadeTSBAlterar = false;
				visibilidadeTSBExcluir = false;
				visibilidadeTSBExcluirPerm = false;
				visibilidadeTSBRecuperarExcluido = false;
			}

			return new GetSetGlobal
			{
				visibilidadeTSBbAdicinar = visibilidadeTSBbAdicinar,
				visibilidadeTSBAlterar = visibilidadeTSBAlterar,
				visibilidadeTSBExcluir = visibilidadeTSBExcluir,
				visibilidadeTSBExcluirPerm = visibilidadeTSBExcluirPerm,
				visibilidadeTSBRecuperarExcluido = visibilidadeTSBRecuperarExcluido
			};
		}


		/// <summary>
		/// Uses row 9 of g_MatrizRole as the form row when the caller gives none.
		/// </summary>
		public GetSetGlobal getVisibilidadeLinhaDataGrid(int i, int j, int statusExcluir, int statusAtivo, int listaRowsCount)
		{
			return this.getVisibilidadeLinhaDataGrid(i, j, statusExcluir, statusAtivo, listaRowsCount, 9);
		}

		/// <summary>
		/// Decides whether one grid row is shown (1), hidden (0) or left undecided (-1), and which
		/// background colour it gets. j is the row of g_MatrizRolePermissaoPosto to use, i the grid
		/// row index. The role matrix is read in columns 0 to 6 and the posto matrix in columns 0
		/// to 7.
		/// </summary>
		public GetSetGlobal getVisibilidadeLinhaDataGrid(int i, int j, int statusExcluir, int statusAtivo, int listaRowsCount, int posicaoIDFomularioMatrizParteSistema)
		{
			int visibilidadeLinhaDataGrid = -1;
			System.Drawing.Color statusLinhaColor = Color.White;

			if (g_MatrizRole == null || posicaoIDFomularioMatrizParteSistema < 0 || posicaoIDFomularioMatrizParteSistema >= g_MatrizRole.GetLength(0) ||
				g_MatrizRolePermissaoPosto == null || j >= g_MatrizRolePermissaoPosto.GetLength(0))
			{
				// Forcing j to -1 skips all permission logic, so invalid input returns -1 and
				// White.
				j = -1;
			}

			// Acceder directamente a los valores en Matrix array Matriz Role
			if (j >= 0) // condição necessária para qdo nenhum tino de permissão de posto de acesso foi selecionado!!!
			{
				// Acceder directamente a los valores en Matrix array Matriz Role
				int permisaoAdicionar = g_MatrizRole[posicaoIDFomularioMatrizParteSistema, 0];
				int permisaoLer = g_MatrizRole[posicaoIDFomularioMatrizParteSistema, 1];
				int permisaoAlterar = g_MatrizRole[posicaoIDFomularioMatrizParteSistema, 2];
				int permisaoExcluir = g_MatrizRole[posicaoIDFomularioMatrizParteSistema, 3];
				int permisaoExcluirPermanentemente = g_MatrizRole[posicaoIDFomularioMatrizParteSistema, 4];
				int permisaoCompleta = g_MatrizRole[posicaoIDFomularioMatrizParteSistema, 5];
				int permisaoRecuperarExcluido = 0;
				if (g_MatrizRole.GetLength(1) > 6)
					permisaoRecuperarExcluido = g_MatrizRole[posicaoIDFomularioMatrizParteSistema, 6];

				// Acceder directamente a los valores en Matrix array rolePermissaoPosto
				int postoAdicionar = g_MatrizRolePermissaoPosto[j, 0];
				int postoLer = g_MatrizRolePermissaoPosto[j, 1];
				int postoAlterar = g_MatrizRolePermissaoPosto[j, 2];
				int postoExcluir = g_MatrizRolePermissaoPosto[j, 3];
				int postoExcluirPermanentemente = g_MatrizRolePermissaoPosto[j, 4];
				int postoCompleta = g_MatrizRolePermissaoPosto[j, 5];
				int postoDesejaCargo = g_MatrizRolePermissaoPosto[j, 6];
				int postoRecuperarExcluido = g_MatrizRolePermissaoPosto[j, 7];

				// At least one of the role flags 0..5 and one of the posto flags 0..5 must be 1.
				// Otherwise the row stays undecided and White.
				if (permisaoAdicionar == 1 || permisaoLer == 1 || permisaoAlterar == 1 || permisaoExcluir == 1 || permisaoExcluirPermanentemente == 1 || permisaoCompleta == 1)
				{
					if (postoAdicionar == 1 || postoLer == 1 || postoAlterar == 1 || postoExcluir == 1 || postoExcluirPermanentemente == 1 || postoCompleta == 1)
					{
						// visibilidade do grid
						if (statusExcluir == 1)
						{
							if (permisaoCompleta == 1 || permisaoRecuperarExcluido == 1)
							{
								if (statusAtivo == 0)
								{
									if (postoRecuperarExcluido == 1)
									{
										visibilidadeLinhaDataGrid = 1;
									}
									else
									{
										visibilidadeLinhaDataGrid = 0;
									}
								}
								else
								{
									visibilidadeLinhaDataGrid = 1;
								}
							}
						}
						else
						{
							// Rows not deleted: active rows are shown, and inactive ones only when
							// the posto's recover flag is 1. Example: statusExcluir 0, statusAtivo
							// 0, postoRecuperarExcluido 0 gives 0.
							if (statusAtivo == 0)
							{
								if (postoRecuperarExcluido == 1)
								{
									visibilidadeLinhaDataGrid = 1;
								}
								else
								{
									visibilidadeLinhaDataGrid = 0;
								}
							}
							else
							{
								visibilidadeLinhaDataGrid = 1;
							}
						}
						if (i < listaRowsCount)
						{
							if (statusAtivo != 1 || statusExcluir != 0)
							{
								if (statusAtivo == 0 && statusExcluir == 0)
								{
									statusLinhaColor = Color.Yellow;
								}
								else if (statusAtivo == 0 && statusExcluir == 1)
								{
									statusLinhaColor = ColorTranslator.FromHtml("#FFB4B4");
								}
								else if (statusAtivo == 1 || statusAtivo == 1)
								{
									if (statusExcluir == 1)
									{
										statusLinhaColor = ColorTranslator.FromHtml("#FFB4B4");
									}
								}
							}
						}

						// Settles the final colour from status alone: statusExcluir 1 gives
						// #FFB4B4, otherwise statusAtivo 0 gives yellow, otherwise White stays.
						if (statusExcluir == 1)
						{
							statusLinhaColor = ColorTranslator.FromHtml("#FFB4B4");
						}
						else
						{
							if (statusAtivo == 0)
							{
								statusLinhaColor = Color.Yellow;
							}
						}
					}
				}
			}
			return new GetSetGlobal
			{
				visibilidadeLinhaDataGrid = visibilidadeLinhaDataGrid,
				statusLinhaColor = statusLinhaColor
			};
		}


		/// <summary>
		/// Pinta de vino el color de fondo de la fila seleccionada en un DataGridView. Llamar una unica vez
		/// al construir/inicializar el formulario; los suscriptores son estaticos, asi que no hay instancia
		/// que liberar. La seleccion tambien se promueve con el clic en la celda.
		/// </summary>
		public static void aplicarCorSelecaoLinhaDataGrid(DataGridView dgv)
		{
			if (dgv == null) return;
			// The handlers are static methods, so one set serves every grid. Calling this again
			// for the same grid subscribes them a second time.
			dgv.CellClick += SelecaoLinhaDataGrid_CellClick;
			dgv.CellFormatting += SelecaoLinhaDataGrid_CellFormatting;
			dgv.SelectionChanged += SelecaoLinhaDataGrid_SelectionChanged;
		}

		/// <summary>
		/// Mantém a contagem de registros em foco mesmo quando o rótulo do ToolStrip é compartilhado por
		/// vários formulários: só reescreve o prefixo no idioma global e preserva o número final.
		/// </summary>
		public static void reemitirTotalResultadoIdioma(ToolStripItem rotulo)
		{
			if (rotulo == null)
				return;

			// Scans back over trailing spaces and then trailing digits. "Total: 42 " yields "42",
			// and the text becomes the translated prefix followed by 42. Text without trailing
			// digits is left untouched. Only the last run of digits survives, so "1.234" keeps
			// "234".
			string valor = rotulo.Text ?? "";
			int fim = valor.Length;
			while (fim > 0 && char.IsWhiteSpace(valor[fim - 1]))
				fim--;
			int inicio = fim;
			while (inicio > 0 && char.IsDigit(valor[inicio - 1]))
				inicio--;
			if (inicio == fim)
				return;

			rotulo.Text = LanguageManager.T("comum_total_prefijo") + valor.Substring(inicio, fim - inicio);
		}

		// Selecionar por clique garante a promoção da linha clicada.
		private static void SelecaoLinhaDataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			// Header clicks arrive with RowIndex -1 and are ignored by the bounds check.
			DataGridView dgv = sender as DataGridView;
			if (dgv != null && e.RowIndex >= 0 && e.RowIndex < dgv.Rows.Count)
			{
				dgv.Rows[e.RowIndex].Selected = true;
			}
		}

		private static void SelecaoLinhaDataGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			DataGridView dgv = sender as DataGridView;
			// Colours are set per cell during formatting, so they follow the current selection
			// every time the grid paints.
			if (dgv != null && e.RowIndex >= 0 && e.RowIndex < dgv.Rows.Count && dgv.Rows[e.RowIndex].Selected)
			{
				e.CellStyle.SelectionBackColor = ColorTranslator.FromHtml("#362634");
				e.CellStyle.SelectionForeColor = Color.White;
			}
		}

		/// <summary>
		/// Repainting makes CellFormatting run again for the newly selected and the previously
		/// selected rows. When raised off the UI thread, the repaint is marshalled to it with
		/// Invoke.
		/// </summary>
		private static void SelecaoLinhaDataGrid_SelectionChanged(object sender, EventArgs e)
		{
			DataGridView dgv = sender as DataGridView;
			if (dgv == null)
				return;
			if (dgv.InvokeRequired)
			{
				dgv.Invoke(new Action(() => dgv.Refresh()));
				return;
			}
			dgv.Refresh();
		}

		/// <summary>
		/// Returns the zero-based index of id among the company's access-area ids sorted ascending,
		/// with no active or deleted filter. Ids 3, 7 and 12 with id 7 give 1. An id that is not
		/// found, or a failed query, gives -1. The company comes from g_LoginPasswordIdEmpresa, not
		/// from id_empresaUsuarioLogado.
		/// </summary>
		public int ObterPosicaoRanking(int id)
		{
			int posicaoRanking = -1;
			// INÍCIO influência rankings
			string consulta = "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";

			var conexion = mConexion.getConexionPostgreSQL();

			using (var comando = new NpgsqlCommand(consulta, conexion))
			{
				comando.Parameters.AddWithValue("@idEmpresa", g_LoginPasswordIdEmpresa);
				try
				{
					// Abrir la conexión si no está abierta
					if (conexion.State != ConnectionState.Open)
					{
						// Opens the connection only when the wrapper handed it back closed.
						conexion.Open();
					}

					// Ejecutamos la consulta y guardamos el resultado en un DataReader
					using (var reader = comando.ExecuteReader())
					{
						// Obtenemos la posición del campo id_area_acesso
						int campo = reader.GetOrdinal("id_area_acesso");
						// Counts rows read so far; the value at the moment of the match is the
						// ranking position.
						int i = 0;

						// Mientras sigamos leyendo los registros de la consulta
						while (reader.Read())
						{
							// Verificamos si el valor del campo es igual al que estamos buscando
							if (Convert.ToInt32(reader.GetValue(campo)) == id)
							{
								posicaoRanking = i;
								break;  // Podemos salir del bucle si encontramos el valor.
							}
							i++;
						}
					}

				}
				catch (NpgsqlException erro)
				{
					// Errors only go to the console, and the caller sees -1.
					Console.WriteLine("Error al acceder a la base de datos: " + erro.Message);
				}
				finally
				{
					mConexion.closeConexionPostgreSQL(); // Nunca olvides cerrar la conexión
				}
			}
			// FIM influência rankings
			return posicaoRanking;
		}

		public bool excluirPermanente(string tabela, string colunaID, int id)
		{
			bool sucesso = false;
			var conexao = (NpgsqlConnection)null;

			var mensagem = new System.Text.StringBuilder();
			mensagem.AppendLine("Tabela: " + tabela);
			mensagem.AppendLine("Coluna ID: " + colunaID);
			mensagem.AppendLine("ID: " + id);
			Console.WriteLine("excluirPermanente: " + mensagem.ToString());
			string filtroEmpresa = f_FiltroEmpresaDaTabela(tabela);
			string sql = "DELETE FROM " + tabela + " WHERE " + colunaID + " = @id" + filtroEmpresa;

			try
			{
				conexao = mConexion.getConexionPostgreSQL();
				using (var comando = new NpgsqlCommand(sql, conexao))
				{
					comando.Parameters.Add(new NpgsqlParameter("@id", id)); // Agregando el parámetro del ID
					f_AdicionarParametroEmpresa(comando, filtroEmpresa);

					int linhasAfetadas = comando.ExecuteNonQuery();
					sucesso = linhasAfetadas > 0;
				}
			}
			catch (NpgsqlException erro)
			{
				ErroHelper.Mostrar(erro, "Erro ao excluir permanentemente o elemento no banco de dados");
			}
			finally
			{
				// The connection is closed directly rather than through the wrapper, and only if
				// it was obtained.
				if (conexao != null)
					conexao.Close();
			}

			return sucesso;
		}

		/// <summary>
		/// One line per link, "- label: count", joined with "\n". Two links give "- Arquivos: 2\n-
		/// Produtos: 1", and an empty list gives "".
		/// </summary>
		public static string FormatarListaVinculos(List<VinculoInternoEncontrado> vinculos)
		{
			var texto = new System.Text.StringBuilder();
			for (int i = 0; i < vinculos.Count; i++)
			{
				if (i > 0)
					texto.Append("\n");
				texto.Append("- " + vinculos[i].Rotulo + ": " + vinculos[i].Quantidade);
			}
			return texto.ToString();
		}

		private static bool f_IdentificadorHomologado(string tabela, string coluna)
		{
			// Null table or column is never accepted; otherwise the exact "table.column" text must
			// be in the fixed set.
			return tabela != null && coluna != null && _colunasVinculoHomologadas.Contains(tabela + "." + coluna);
		}

		/// <summary>
		/// Verifica (solo lectura) los vinculos internos que apuntan al registro. Tabla, columna y consultas salen de
		/// un mapa de codigo revisado; la fila se enlaza por parametro. Fallo de verificacion -> FalhaVerificacao.
		/// </summary>
		public ResultadoConsultaVinculos consultarVinculosInternos(IReadOnlyList<VinculoInternoDef> mapa, int id)
		{
			try
			{
				// Runs the link counts on the main connection with no transaction, then closes it
				// even when the core throws.
				return f_ConsultarVinculosInternosNucleo(mapa, id, mConexion.getConexionPostgreSQL(), null);
			}
			finally
			{
				mConexion.closeConexionPostgreSQL();
			}
		}

		/// <summary>
		/// Shared by the plain check and the guarded deletes. Every map entry is validated before
		/// any SQL runs: a null entry, an unknown special key or a pair outside the set returns
		/// FalhaVerificacao at once. A null or empty map returns Ok with no links.
		/// </summary>
		private ResultadoConsultaVinculos f_ConsultarVinculosInternosNucleo(IReadOnlyList<VinculoInternoDef> mapa, int id, NpgsqlConnection conexao, NpgsqlTransaction transacao)
		{
			var resultado = new ResultadoConsultaVinculos();
			if (mapa == null || mapa.Count == 0)
			{
				resultado.Status = StatusConsultaVinculos.Ok;
				return resultado;
			}
			var comandosSql = new List<string>();
			foreach (VinculoInternoDef definicao in mapa)
			{
				if (definicao == null)
				{
					resultado.Status = StatusConsultaVinculos.FalhaVerificacao;
					return resultado;
				}
				if (definicao.EhEspecial)
				{
					if (!_consultasEspeciaisVinculos.TryGetValue(definicao.ChaveConsultaEspecial, out string consultaEspecial))
					{
						ErroHelper.Registrar(new InvalidOperationException("Consulta especial de vinculo nao cadastrada: " + definicao.ChaveConsultaEspecial), "Guarda de vinculos internos");
						resultado.Status = StatusConsultaVinculos.FalhaVerificacao;
						return resultado;
					}
					comandosSql.Add(consultaEspecial);
				}
				else
				{
					if (!f_IdentificadorHomologado(definicao.Tabela, definicao.Coluna))
					{
						ErroHelper.Registrar(new InvalidOperationException("Vinculo fora da whitelist: " + definicao.Tabela + "." + definicao.Coluna), "Guarda de vinculos internos");
						resultado.Status = StatusConsultaVinculos.FalhaVerificacao;
						return resultado;
					}
					// For [arquivo.arquivo_fk_id_cliente, produto.pdt_id_cliente] the batch is
					// "SELECT COUNT(*) FROM arquivo WHERE arquivo_fk_id_cliente = @id; SELECT
					// COUNT(*) FROM produto WHERE pdt_id_cliente = @id". Counts 0 and 3 give one
					// link carrying produto's label and 3.
					comandosSql.Add("SELECT COUNT(*) FROM " + definicao.Tabela + " WHERE " + definicao.Coluna + " = @id");
				}
			}
			try
			{
				// Todos los COUNT van en un unico comando multiple; el id se enlaza por parametro.
				using (var comando = new NpgsqlCommand(string.Join("; ", comandosSql), conexao))
				{
					// When a guarded delete passes its transaction, the counts run inside it,
					// after its row lock.
					if (transacao != null)
						comando.Transaction = transacao;
					comando.Parameters.AddWithValue("@id", id);
					using (var reader = comando.ExecuteReader())
					{
						int indice = 0;
						// The reader starts on the first result set, so a do-while reads it before
						// NextResult advances. indice pairs each result set with the map entry at
						// the same position.
						do
						{
							if (reader.Read())
							{
								// COUNT(*) arrives as bigint, hence the conversion to long. Only
								// counts above zero become links.
								long cantidad = Convert.ToInt64(reader.GetValue(0));
								if (cantidad > 0)
								{
									resultado.Vinculos.Add(new VinculoInternoEncontrado { Rotulo = mapa[indice].Rotulo, Quantidade = cantidad });
								}
							}
							indice++;
						} while (reader.NextResult());
						// Se exige un resultado por cada vinculo del mapa; la ausencia es falta de certeza, no 0.
						if (indice != mapa.Count)
						{
							resultado.Status = StatusConsultaVinculos.FalhaVerificacao;
							return resultado;
						}
					}
				}
				resultado.Status = StatusConsultaVinculos.Ok;
			}
			catch (Exception ex)
			{
				ErroHelper.Registrar(ex, "Erro ao verificar vinculos internos");
				resultado.Status = StatusConsultaVinculos.FalhaVerificacao;
				// Partial links are cleared so a failed check never looks like a confirmed list.
				resultado.Vinculos.Clear();
			}
			return resultado;
		}

		public ResultadoExclusaoPermanente excluirPermanenteComGuardaVinculos(string tabela, string colunaID, int id, IReadOnlyList<VinculoInternoDef> mapaVinculos)
		{
			// Guarded delete with no rows to delete together with the target.
			return excluirPermanenteComGuardaVinculos(tabela, colunaID, id, mapaVinculos, null);
		}

		/// <summary>
		/// Guarded permanent delete in one transaction. Target and association pairs are checked
		/// against the fixed set first. The target row is then locked, links are counted inside the
		/// transaction, association rows sharing the id are deleted, and finally the target itself.
		/// Each early exit rolls back, so nothing is deleted unless every step succeeds.
		/// </summary>
		public ResultadoExclusaoPermanente excluirPermanenteComGuardaVinculos(string tabela, string colunaID, int id, IReadOnlyList<VinculoInternoDef> mapaVinculos, IReadOnlyList<AssociacaoExclusaoDef> associacoesExcluirJunto)
		{
			var resultado = new ResultadoExclusaoPermanente();
			if (!f_IdentificadorHomologado(tabela, colunaID))
			{
				ErroHelper.Registrar(new InvalidOperationException("Alvo de exclusao fora da whitelist: " + tabela + "." + colunaID), "Guarda de vinculos internos");
				resultado.Status = StatusExclusaoPermanente.FalhaVerificacao;
				return resultado;
			}
			if (associacoesExcluirJunto != null)
			{
				foreach (AssociacaoExclusaoDef associacao in associacoesExcluirJunto)
				{
					if (associacao == null || !f_IdentificadorHomologado(associacao.Tabela, associacao.Coluna))
					{
						ErroHelper.Registrar(new InvalidOperationException("Associacao de exclusao fora da whitelist"), "Guarda de vinculos internos");
						resultado.Status = StatusExclusaoPermanente.FalhaVerificacao;
						return resultado;
					}
				}
			}
			NpgsqlConnection conexao = null;
			NpgsqlTransaction transacao = null;
			try
			{
				conexao = mConexion.getConexionPostgreSQL();
				transacao = conexao.BeginTransaction();
				string filtroEmpresa = f_FiltroEmpresaDaTabela(tabela);
				object existe;
				// FOR UPDATE locks the row until commit or rollback, so other transactions cannot
				// change or delete it while links are counted. The company predicate means another
				// company's row is simply not found.
				using (var comando = new NpgsqlCommand("SELECT 1 FROM " + tabela + " WHERE " + colunaID + " = @id" + filtroEmpresa + " FOR UPDATE", conexao, transacao))
				{
					comando.Parameters.AddWithValue("@id", id);
					f_AdicionarParametroEmpresa(comando, filtroEmpresa);
					existe = comando.ExecuteScalar();
				}
				// ExecuteScalar returns null when no row matched, meaning a missing id or another
				// company's row. Both report NadaExcluido.
				if (existe == null)
				{
					transacao.Rollback();
					resultado.Status = StatusExclusaoPermanente.NadaExcluido;
					return resultado;
				}
				var vinculos = f_ConsultarVinculosInternosNucleo(mapaVinculos, id, conexao, transacao);
				if (vinculos.Status != StatusConsultaVinculos.Ok)
				{
					transacao.Rollback();
					resultado.Status = StatusExclusaoPermanente.FalhaVerificacao;
					return resultado;
				}
				// Any referencing row blocks the delete, and the found links are returned so the
				// caller can list them, for example with FormatarListaVinculos.
				if (vinculos.Vinculos.Count > 0)
				{
					transacao.Rollback();
					resultado.Status = StatusExclusaoPermanente.BloqueadoPorVinculos;
					resultado.Vinculos.AddRange(vinculos.Vinculos);
					return resultado;
				}
				if (associacoesExcluirJunto != null)
				{
					foreach (AssociacaoExclusaoDef associacao in associacoesExcluirJunto)
					{
						// Association rows are removed first, inside the same transaction, so the
						// target's delete does not meet them. A later failure undoes them as well.
						using (var comandoAssociacao = new NpgsqlCommand("DELETE FROM " + associacao.Tabela + " WHERE " + associacao.Coluna + " = @id", conexao, transacao))
						{
							comandoAssociacao.Parameters.AddWithValue("@id", id);
							comandoAssociacao.ExecuteNonQuery();
						}
					}
				}
				int linhasAfetadas;
				using (var comando = new NpgsqlCommand("DELETE FROM " + tabela + " WHERE " + colunaID + " = @id" + filtroEmpresa, conexao, transacao))
				{
					comando.Parameters.AddWithValue("@id", id);
					f_AdicionarParametroEmpresa(comando, filtroEmpresa);
					linhasAfetadas = comando.ExecuteNonQuery();
				}
				transacao.Commit();
				// The row was locked and present, so 0 deleted rows is reported as Erro rather
				// than NadaExcluido.
				resultado.Status = linhasAfetadas > 0 ? StatusExclusaoPermanente.Ok : StatusExclusaoPermanente.Erro;
			}
			catch (PostgresException ex) when (ex.SqlState == "23503")
			{
				// Red de seguridad TOCTOU: una escritura concurrente apunto una FK entre la
				// consulta y el DELETE. El borrado no llego a ejecutarse.
				f_RollbackSilencioso(transacao);
				// Nothing was deleted, and the blocking link is not known, so the link list stays
				// empty.
				resultado.Status = StatusExclusaoPermanente.BloqueadoPorVinculos;
				resultado.Vinculos.Clear();
			}
			catch (Exception ex)
			{
				// Any other failure rolls back, is logged, and is reported as Erro without
				// rethrowing.
				f_RollbackSilencioso(transacao);
				ErroHelper.Registrar(ex, "Erro na exclusao permanente com guarda de vinculos");
				resultado.Status = StatusExclusaoPermanente.Erro;
			}
			finally
			{
				mConexion.closeConexionPostgreSQL();
			}
			return resultado;
		}

		/// <summary>
		/// Variante con filtros dinámicos para la exclusión por filtros en lugar de id único.
		/// Misma transacción / FOR UPDATE / verificación de vínculos que excluirPermanenteComGuardaVinculos.
		/// </summary>
		public ResultadoExclusaoPermanente ExcluirEntidadeDinamicaComGuardaVinculos(string tabela, List<(string coluna, string operador, object valor)> filtros, IReadOnlyList<VinculoInternoDef> mapaVinculos, int idEntidade)
		{
			// Filters must be non-empty, all "=", and each "tabela.coluna" must be in the fixed
			// set; otherwise nothing runs. Links are counted for idEntidade, not for the filter
			// values, so the caller must pass the id of the row the filters select.
			var resultado = new ResultadoExclusaoPermanente();
			if (filtros == null || filtros.Count == 0)
			{
				resultado.Status = StatusExclusaoPermanente.FalhaVerificacao;
				return resultado;
			}
			foreach (var filtro in filtros)
			{
				if (filtro.operador != "=" || !f_IdentificadorHomologado(tabela, filtro.coluna))
				{
					ErroHelper.Registrar(new InvalidOperationException("Filtro de exclusao dinamica fora da whitelist: " + tabela + "." + filtro.coluna), "Guarda de vinculos internos");
					resultado.Status = StatusExclusaoPermanente.FalhaVerificacao;
					return resultado;
				}
			}
			string whereFiltros = "";
			for (int i = 0; i < filtros.Count; i++)
			{
				if (i > 0) whereFiltros += " AND ";
				// For [("id_area_acesso", "=", 7)] on area_acesso this builds "id_area_acesso =
				// @filtroValor0", used for both the lock and the delete.
				whereFiltros += filtros[i].coluna + " = @filtroValor" + i.ToString();
			}
			NpgsqlConnection conexao = null;
			NpgsqlTransaction transacao = null;
			try
			{
				conexao = mConexion.getConexionPostgreSQL();
				transacao = conexao.BeginTransaction();
				object existe;
				using (var comando = new NpgsqlCommand("SELECT 1 FROM " + tabela + " WHERE " + whereFiltros + " FOR UPDATE", conexao, transacao))
				{
					for (int i = 0; i < filtros.Count; i++)
						comando.Parameters.AddWithValue("@filtroValor" + i.ToString(), filtros[i].valor ?? DBNull.Value);
					existe = comando.ExecuteScalar();
				}
				if (existe == null)
				{
					transacao.Rollback();
					resultado.Status = StatusExclusaoPermanente.NadaExcluido;
					return resultado;
				}
				var vinculos = f_ConsultarVinculosInternosNucleo(mapaVinculos, idEntidade, conexao, transacao);
				if (vinculos.Status != StatusConsultaVinculos.Ok)
				{
					transacao.Rollback();
					resultado.Status = StatusExclusaoPermanente.FalhaVerificacao;
					return resultado;
				}
				if (vinculos.Vinculos.Count > 0)
				{
					transacao.Rollback();
					resultado.Status = StatusExclusaoPermanente.BloqueadoPorVinculos;
					resultado.Vinculos.AddRange(vinculos.Vinculos);
					return resultado;
				}
				int linhasAfetadas;
				using (var comando = new NpgsqlCommand("DELETE FROM " + tabela + " WHERE " + whereFiltros, conexao, transacao))
				{
					for (int i = 0; i < filtros.Count; i++)
						comando.Parameters.AddWithValue("@filtroValor" + i.ToString(), filtros[i].valor ?? DBNull.Value);
					linhasAfetadas = comando.ExecuteNonQuery();
				}
				transacao.Commit();
				// Reports Ok when at least one row was deleted. Since all matching rows were
				// locked beforehand, zero counts as Erro.
				resultado.Status = linhasAfetadas > 0 ? StatusExclusaoPermanente.Ok : StatusExclusaoPermanente.Erro;
			}
			catch (PostgresException ex) when (ex.SqlState == "23503")
			{
				f_RollbackSilencioso(transacao);
				resultado.Status = StatusExclusaoPermanente.BloqueadoPorVinculos;
				resultado.Vinculos.Clear();
			}
			catch (Exception ex)
			{
				f_RollbackSilencioso(transacao);
				ErroHelper.Registrar(ex, "Erro na exclusao dinamica com guarda de vinculos");
				resultado.Status = StatusExclusaoPermanente.Erro;
			}
			finally
			{
				mConexion.closeConexionPostgreSQL();
			}
			return resultado;
		}

		/// <summary>
		/// Errors from the rollback itself are swallowed, so the original failure decides the
		/// status. The transaction is null when the connection or BeginTransaction failed.
		/// </summary>
		private static void f_RollbackSilencioso(NpgsqlTransaction transacao)
		{
			if (transacao != null)
			{
				try { transacao.Rollback(); } catch { }
			}
		}

		public bool InserirEntidade(string tabela, List<Tuple<string, object>> valores)
		{
			string colunas = string.Join(", ", valores.Select(v => v.Item1));
			string parametros = string.Join(", ", valores.Select((v, i) => $"@valor{i}"));
			string sql = $"INSERT INTO {tabela} ({colunas}) VALUES ({parametros});";
			try
			{
				using (var comando = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL()))
				{
					for (int i = 0; i < valores.Count; i++)
					{
						comando.Parameters.AddWithValue($"@valor{i}", valores[i].Item2);
					}
					int linhasAfetadas = comando.ExecuteNonQuery();
					return linhasAfetadas > 0;
				}
			}
			catch (NpgsqlException erro)
			{
				ErroHelper.Mostrar(erro, "Erro ao inserir no banco de dados");
				return false;
			}
			finally
			{
				// Runs after the return inside using as well, so the connection is closed on every
				// path.
				mConexion.closeConexionPostgreSQL();
			}
		}

		public bool InserirEntidadeDinamica(string tabela,
											   List<(string coluna, object valor)> valores)
		{
			// Cria as partes da query dinamicamente
			string colunas = string.Join(", ", valores.Select(v => v.coluna));
			string parametros = string.Join(", ", valores.Select((v, i) => $"@param{i}"));
			string sql = $"INSERT INTO {tabela} ({colunas}) VALUES ({parametros});";

			try
			{
				using (var comando = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL()))
				{
					for (int i = 0; i < valores.Count; i++)
					{
						// Se o valor for nulo, insere DBNull, senão, o próprio valor
						comando.Parameters.AddWithValue($"@param{i}", valores[i].valor ?? DBNull.Value);
					}
					int linhasAfetadas = comando.ExecuteNonQuery();
					return linhasAfetadas > 0;
				}
			}
			catch (NpgsqlException erro)
			{
				ErroHelper.Mostrar(erro, "Erro ao inserir no banco de dados");
				return false;
			}
			finally
			{
				mConexion.closeConexionPostgreSQL();
			}
		}

		public bool OcultarEntidadeDinamica(
		string tabela,
		List<(string coluna, object valor)> valoresParaAtualizar,
		List<(string coluna, string operador, object valor)> filtros)
		{
			try
			{
				Console.WriteLine($"----------------------------------------------------------> 1");
				// Valida o parâmetro 'tabela'
				if (string.IsNullOrEmpty(tabela))
				{
					Console.WriteLine("Erro: Nome da tabela está vazio ou nulo.");
					return false;
				}

				// Valida se há valores para atualizar
				if (valoresParaAtualizar == null || valoresParaAtualizar.Count == 0)
				{
					Console.WriteLine("Erro: Não há valores para atualizar.");
					return false;
				}

				// Constrói a consulta SQL base
				string sql = $"UPDATE {tabela} SET ";

				// Constrói a lista de colunas e valores para a atualização
				for (int i = 0; i < valoresParaAtualizar.Count; i++)
				{
					if (i > 0) sql += ", ";
					sql += $"{valoresParaAtualizar[i].coluna} = @valorAtualizar{i}";
				}

				// Adiciona a cláusula WHERE se houver filtros
				if (filtros != null && filtros.Count > 0)
				{
					// An empty filter list leaves out WHERE, and the UPDATE then applies to every
					// row of the table. A null list fails at the parameter loop and returns false.
					sql += " WHERE ";
					for (int i = 0; i < filtros.Count; i++)
					{
						if (i > 0) sql += " AND ";
						sql += $"{filtros[i].coluna} {filtros[i].operador} @filtroValor{i}";
					}
				}

				// Log para depuração
				Console.WriteLine($"Consulta SQL: {sql}");

				using (var comando = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL()))
				{
					// Adiciona parâmetros de atualização
					for (int i = 0; i < valoresParaAtualizar.Count; i++)
					{
						object valor = valoresParaAtualizar[i].valor ?? DBNull.Value;
						Console.WriteLine($"@valorAtualizar{i}: {valor}");
						comando.Parameters.AddWithValue($"@valorAtualizar{i}", valor);
					}

					// Adiciona parâmetros de filtro
					for (int i = 0; i < filtros.Count; i++)
					{
						object valor = filtros[i].valor ?? DBNull.Value;
						Console.WriteLine($"@filtroValor{i}: {valor}");
						comando.Parameters.AddWithValue($"@filtroValor{i}", valor);
					}

					// Executa o comando e obtém o número de linhas afetadas
					int linhasAfetadas = comando.ExecuteNonQuery();

					// Log para depuração
					Console.WriteLine($"Linhas afetadas: {linhasAfetadas}");

					// Verifica se alguma linha foi atualizada
					if (linhasAfetadas == 0)
					{
						Console.WriteLine("Aviso: Nenhuma linha foi atualizada, verifique os filtros aplicados.");
					}

					// True only when at least one row changed. Matching rows whose values were
					// already equal still count as affected in PostgreSQL.
					return linhasAfetadas > 0;
				}
			}
			catch (Exception ex)
			{
				// Captura e exibe o erro
				Console.WriteLine("Erro durante a execução da atualização: " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Unguarded DELETE: no whitelist, no company predicate and no link check. At least one
		/// filter is required, so the table is never emptied through this method. Operators go into
		/// the text as given. A foreign-key violation is an NpgsqlException, which is logged to the
		/// console and reported as false.
		/// </summary>
		public bool ExcluirEntidadeDinamica(
		string tabela,
		List<(string coluna, string operador, object valor)> filtros)
		{
			// Validação do parâmetro 'tabela'
			if (string.IsNullOrEmpty(tabela))
			{
				Console.WriteLine("Erro: Nome da tabela está vazio ou nulo.");
				return false;
			}

			// Validação dos filtros
			if (filtros == null || filtros.Count == 0)
			{
				Console.WriteLine("Erro: Não há filtros para exclusão.");
				return false;
			}

			// Constrói a consulta SQL
			string sql = $"DELETE FROM {tabela} WHERE ";

			// Constrói os filtros dinamicamente
			for (int i = 0; i < filtros.Count; i++)
			{
				if (i > 0)
				{
					sql += " AND ";
				}
				sql += $"{filtros[i].coluna} {filtros[i].operador} @filtroValor{i}";
			}

			// Log da consulta SQL gerada para depuração
			Console.WriteLine("Consulta SQL: " + sql);

			bool sucesso = false;
			NpgsqlConnection conexao = null;

			try
			{
				// Abre a conexão com o banco de dados
				conexao = mConexion.getConexionPostgreSQL();

				using (var comando = new NpgsqlCommand(sql, conexao))
				{
					// Adiciona os parâmetros de filtro à consulta
					for (int i = 0; i < filtros.Count; i++)
					{
						// The "NULL" text is only for the log; the bound value is DBNull.
						Console.WriteLine($"@filtroValor{i}: {filtros[i].valor ?? "NULL"}");
						comando.Parameters.AddWithValue($"@filtroValor{i}", filtros[i].valor ?? DBNull.Value);
					}

					// Executa o comando SQL
					int linhasAfetadas = comando.ExecuteNonQuery();
					Console.WriteLine($"Linhas afetadas: {linhasAfetadas}");

					sucesso = linhasAfetadas > 0;
				}
			}
			catch (NpgsqlException erro)
			{
				Console.WriteLine("Erro ao excluir o elemento no banco de dados: " + erro.Message);
			}
			finally
			{
				// Fecha a conexão com o banco de dados
				conexao?.Close();
			}

			return sucesso;
		}

		/// <summary>
		/// Same statement building, binding and return rules as OcultarEntidadeDinamica, including
		/// the UPDATE without WHERE for an empty filter list.
		/// </summary>
		public bool AtualizarEntidadeDinamica(
		string tabela,
		List<(string coluna, object valor)> valoresParaAtualizar,
		List<(string coluna, string operador, object valor)> filtros)
		{
			try
			{
				Console.WriteLine($"----------------------------------------------------------> 1");
				// Valida o parâmetro 'tabela'
				if (string.IsNullOrEmpty(tabela))
				{
					Console.WriteLine("Erro: Nome da tabela está vazio ou nulo.");
					return false;
				}

				// Valida se há valores para atualizar
				if (valoresParaAtualizar == null || valoresParaAtualizar.Count == 0)
				{
					Console.WriteLine("Erro: Não há valores para atualizar.");
					return false;
				}

				// Constrói a consulta SQL base
				string sql = $"UPDATE {tabela} SET ";

				// Constrói a lista de colunas e valores para a atualização
				for (int i = 0; i < valoresParaAtualizar.Count; i++)
				{
					if (i > 0) sql += ", ";
					sql += $"{valoresParaAtualizar[i].coluna} = @valorAtualizar{i}";
				}

				// Adiciona a cláusula WHERE se houver filtros
				if (filtros != null && filtros.Count > 0)
				{
					sql += " WHERE ";
					for (int i = 0; i < filtros.Count; i++)
					{
						if (i > 0) sql += " AND ";
						sql += $"{filtros[i].coluna} {filtros[i].operador} @filtroValor{i}";
					}
				}

				// Log para depuração
				Console.WriteLine($"Consulta SQL: {sql}");

				using (var comando = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL()))
				{
					// Adiciona parâmetros de atualização
					for (int i = 0; i < valoresParaAtualizar.Count; i++)
					{
						object valor = valoresParaAtualizar[i].valor ?? DBNull.Value;
						Console.WriteLine($"@valorAtualizar{i}: {valor}");
						comando.Parameters.AddWithValue($"@valorAtualizar{i}", valor);
					}

					// Adiciona parâmetros de filtro
					for (int i = 0; i < filtros.Count; i++)
					{
						object valor = filtros[i].valor ?? DBNull.Value;
						Console.WriteLine($"@filtroValor{i}: {valor}");
						comando.Parameters.AddWithValue($"@filtroValor{i}", valor);
					}

					// Executa o comando e obtém o número de linhas afetadas
					int linhasAfetadas = comando.ExecuteNonQuery();

					// Log para depuração
					Console.WriteLine($"Linhas afetadas: {linhasAfetadas}");

					// Verifica se alguma linha foi atualizada
					if (linhasAfetadas == 0)
					{
						Console.WriteLine("Aviso: Nenhuma linha foi atualizada, verifique os filtros aplicados.");
					}

					return linhasAfetadas > 0;
				}
			}
			catch (Exception ex)
			{
				// Captura e exibe o erro
				Console.WriteLine("Erro durante a execução da atualização: " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Reads a column by name as a nullable DateTime. The value is turned into text and
		/// reparsed with the current culture. Mode 1 keeps the date at midnight, 2 puts the stored
		/// time on today's date (14:30 becomes today at 14:30), and 3 keeps both. NULL, unparsable
		/// text, a missing column or an invalid mode all end up as null, because the method's own
		/// catch also takes the ArgumentException thrown for a bad mode.
		/// </summary>
		public static DateTime? GetSafeDateTime(System.Data.Common.DbDataReader reader, string columnName, int mode)
		{
			try
			{
				// Verificar se o valor é nulo
				if (reader.IsDBNull(reader.GetOrdinal(columnName)))
				{
					Console.WriteLine($"A coluna '{columnName}' contém um valor nulo.");
					return null;
				}

				// Capturar o valor bruto
				var rawValue = reader.GetValue(reader.GetOrdinal(columnName));
				Console.WriteLine($"Valor bruto da coluna '{columnName}': {rawValue}");

				// Tentar converter para DateTime
				if (DateTime.TryParse(rawValue.ToString(), out DateTime parsedDateTime))
				{
					// Processar com base no modo
					switch (mode)
					{
						case 1: // Apenas a data
							return parsedDateTime.Date;

						case 2: // Apenas a hora
							return DateTime.Today.Add(parsedDateTime.TimeOfDay);

						case 3: // Data e hora completas
							return parsedDateTime;

						default:
							throw new ArgumentException($"Modo inválido: {mode}. Use 1, 2 ou 3.");
					}
				}
				else
				{
					return null;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine($"Erro ao processar a coluna '{columnName}': {ex.Message}");
				return null;
			}
		}

		// El prefijo del indicador del label operador de codigos: si el nombre configurado no viene vacio,
		// usarlo con el sufijo; si viene vacio, la clave generica del idioma.
		public static string rotuloCodigoProdutoIdioma(string nomeConfigurado, string sufixo, string chaveGenerica)
		{
			// Whitespace-only names fall back too. ("Cód.", ":", key) returns "Cód.:".
			if (!string.IsNullOrWhiteSpace(nomeConfigurado))
				return nomeConfigurado + sufixo;
			return LanguageManager.T(chaveGenerica);
		}

		// El nombre de la empresa: el registrado en el login si no viene vacio; si falta,
		// la clave generica del idioma, o vacio si el idioma no la traduce.
		public static string nomeEmpresaIdioma(string nomeEmpresaLogin, string chaveGenerica)
		{
			if (!string.IsNullOrWhiteSpace(nomeEmpresaLogin))
				return nomeEmpresaLogin;
			string valor = LanguageManager.T(chaveGenerica);
			// A translation equal to the key itself is taken to mean "not translated" and gives
			// "".
			if (string.IsNullOrWhiteSpace(valor) || valor == chaveGenerica)
				return "";
			return valor;
		}
		#endregion

		#region utilitarios
		/// <summary>
		/// Small builders for the tuple lists the dynamic methods take. Only the first one converts
		/// types.
		/// </summary>
		public static class Utilitarios
		{
			public static List<Tuple<string, string, object>> CriarFiltroEntidadeDinamico(List<(string coluna, string operador, object valor)> filtros)
			{
				// Turns named value tuples into the Tuple<string, string, object> form that
				// contaExistencia and verificaExistencia expect, keeping the order.
				return filtros.Select(filtro => new Tuple<string, string, object>(filtro.coluna, filtro.operador, filtro.valor)).ToList();
			}

			public static List<(string coluna, object valor)> CriarValoresInsercao(params (string coluna, object valor)[] valores)
			{
				// The params array is copied into a new list, so later changes to the list do not
				// touch the array.
				return valores.ToList();
			}

			public static List<(string coluna, object valor)> CriarValoresAtualizacao(params (string coluna, object valor)[] valores)
			{
				return valores.ToList();
			}

			public static List<(string coluna, string operador, object valor)> CriarFiltroUpdateEntidadeDinamico(List<(string coluna, string operador, object valor)> filtros)
			{
				// Returns the same list instance; the caller's later edits affect the filters
				// used.
				return filtros;
			}

			public static List<(string coluna, string operador, object valor)> CriarFiltroExclusaoDinamico(List<(string coluna, string operador, object valor)> filtros)
			{
				return filtros;
			}

		}

		#endregion
	}
}
