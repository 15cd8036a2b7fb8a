using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANLENOR.Class
{
    /// <summary>
    /// Envia um pedido ao serviço de chat (endereço ChatGPTUrl e chave ChatGPTChave do App.config)
    /// e devolve o texto da primeira resposta. Recebe o pedido inteiro (model e messages) em JSON,
    /// ou só o texto do prompt.
    /// </summary>
    public class ChatGPTHandler
    {
        public async Task<string> EnviarParaChatGPTAsync(string pedido)
        {
            if (!pedido.TrimStart().StartsWith("{"))
                pedido = JsonConvert.SerializeObject(new { model = "gpt-4o", messages = new[] { new { role = "user", content = pedido } } });

            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", ConfigurationManager.AppSettings["ChatGPTChave"]);
                var resposta = await client.PostAsync(ConfigurationManager.AppSettings["ChatGPTUrl"], new StringContent(pedido, Encoding.UTF8, "application/json"));
                resposta.EnsureSuccessStatusCode();
                return (string)JObject.Parse(await resposta.Content.ReadAsStringAsync())["choices"][0]["message"]["content"];
            }
        }
    }
}
