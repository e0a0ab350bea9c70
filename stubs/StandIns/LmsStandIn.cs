// Stands in for the LMS licence service that UserManager.ValidateLic posts to (configuration key LMSApi): it refuses
// every licence request, answering {"IsValid": false, "Message": ...} (an LMSResponse) that names what was asked for,
// and keeps each request. Nothing makes it grant a licence.
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace eWarehouse.StandIns
{
    public class LmsStandIn : HttpStandIn
    {
        public List<JObject> Requests { get; } = new List<JObject>();

        protected override void Handle(HttpListenerContext context, string body)
        {
            JObject request = JObject.Parse(body);
            lock (Requests)
                Requests.Add(request);
            Reply(context, 200, JsonConvert.SerializeObject(new
            {
                IsValid = false,
                Message = "Refused: customer " + request["CustomerCode"] + " holds no free licence of " + request["ApplicationCode"]
                    + " edition " + (request["NewEditionCode"] ?? request["EditionCode"]) + " for " + request["AppUser"] + "."
            }));
        }
    }
}
