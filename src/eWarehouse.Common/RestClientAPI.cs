/*
 * Sends POST requests with a JSON or plain-text body to the URL the caller has set in
 * `IntegratorUrl`, over one shared `HttpClient`. `MakeRequest` blocks and returns either the
 * response body or the failure text wrapped in `<exception>` tags. `FireAndForget` sends on the
 * thread pool and only logs a failure. Callers must set `IntegratorUrl` before sending.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace eWarehouse.Common
{
    // Posts JSON to the ERP integrator (or another service) at IntegratorUrl.
    public static class RestClientAPI
    {
        private static readonly HttpClient client = new HttpClient();

        // Each request's own URL: concurrent requests of other tenants or companies do not see it.
        private static readonly AsyncLocal<string> integratorUrl = new AsyncLocal<string>();

        /// <summary>
        /// The value flows to code and tasks that start later in the same async flow, but not back
        /// to the caller that set it.
        /// </summary>
        public static string IntegratorUrl { get => integratorUrl.Value; set => integratorUrl.Value = value; }

        public static string MakeRequest(string jsonContent, string accessToken = "", bool isJson = true)
        {
            try
            {
                using (HttpResponseMessage response = client.Send(CreateRequest(IntegratorUrl, jsonContent, accessToken, isJson)))
                {
                    string body = response.Content.ReadAsStringAsync().Result;
                    // A non-success status returns the error body, or the reason phrase when the
                    // body is empty, inside the same tags used for exceptions.
                    return response.IsSuccessStatusCode ? body : "<exception>" + (string.IsNullOrEmpty(body) ? response.ReasonPhrase : body) + "</exception>";
                }
            }
            catch (Exception ex)
            {
                return "<exception>" + ex.Message + "</exception>";
            }
        }

        public static void FireAndForget(string jsonContent, string accessToken = "", bool isJson = true)
        {
            // The request is built before `Task.Run`, so the URL is captured now, while the
            // caller's async-local value is still in scope.
            HttpRequestMessage request = CreateRequest(IntegratorUrl, jsonContent, accessToken, isJson);
            Task.Run(async () =>
            {
                try
                {
                    // The response is disposed without being read.
                    using (await client.SendAsync(request)) { }
                }
                catch (Exception ex)
                {
                    NLog.LogManager.GetLogger(typeof(RestClientAPI).FullName).Error(ex, request.RequestUri + " " + ex.Message);
                }
            });
        }

        private static HttpRequestMessage CreateRequest(string url, string jsonContent, string accessToken, bool isJson)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(jsonContent, Encoding.UTF8, isJson ? "application/json" : "text/plain")
            };
            // With no token, the request goes out with no Authorization header.
            if (!string.IsNullOrEmpty(accessToken))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            return request;
        }
    }
}
