using System.Linq;
using System.Net.Http;
using System.Text;
using eWarehouse.Data.Local;
using eWarehouse.Data.Local.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace eWarehouse.Common
{
    // Shortens a URL through the TinyURL API named by the configuration key TinyURLApi.
    public class TinyURLClient
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly GenericRepository<MstApplicationConfiguration> repoAppConfig;

        public TinyURLClient(GenericRepository<MstApplicationConfiguration> repoAppConfig)
        {
            this.repoAppConfig = repoAppConfig;
        }

        // An empty URL has nothing to shorten and is given back as it is.
        public string MakeRequestPost(string url, string tenantCode)
        {
            if (string.IsNullOrEmpty(url))
                return url;
            string api = repoAppConfig.GetWithFilter(tenantCode, x => x.Key == "TinyURLApi").First().Value;
            StringContent content = new StringContent(JsonConvert.SerializeObject(new { url }), Encoding.UTF8, "application/json");
            using (HttpResponseMessage response = client.PostAsync(api, content).Result)
            {
                response.EnsureSuccessStatusCode();
                return JObject.Parse(response.Content.ReadAsStringAsync().Result)["data"]["tiny_url"].ToString();
            }
        }
    }
}
