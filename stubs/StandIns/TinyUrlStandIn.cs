// Stands in for the TinyURL API that eWarehouse.Common.TinyURLClient posts to (configuration key TinyURLApi):
// POST {"url": long} answers {"data": {"tiny_url": short}} with a short URL on this listener and keeps the mapping;
// GET of a short URL redirects to its long one; a URL that is not absolute is refused with 422, as TinyURL does.
using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace eWarehouse.StandIns
{
    public class TinyUrlStandIn : HttpStandIn
    {
        private readonly Dictionary<string, string> longUrls = new Dictionary<string, string>();

        public string LongUrlOf(string tinyUrl)
        {
            lock (longUrls)
                return longUrls.TryGetValue(tinyUrl, out string longUrl) ? longUrl : null;
        }

        protected override void Handle(HttpListenerContext context, string body)
        {
            if (context.Request.HttpMethod == "GET")
            {
                string target = LongUrlOf(context.Request.Url.GetLeftPart(UriPartial.Path));
                context.Response.StatusCode = target == null ? 404 : 301;
                if (target != null)
                    context.Response.RedirectLocation = target;
                context.Response.Close();
                return;
            }
            string url = (string)JObject.Parse(body)["url"];
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                Reply(context, 422, "{\"code\":5,\"data\":[],\"errors\":[\"The url is invalid.\"]}");
                return;
            }
            string tinyUrl;
            lock (longUrls)
            {
                tinyUrl = Url + Convert.ToString(longUrls.Count + 1, 16).PadLeft(6, '0');
                longUrls[tinyUrl] = url;
            }
            Reply(context, 200, JsonConvert.SerializeObject(new { code = 0, data = new { url, tiny_url = tinyUrl } }));
        }
    }
}
