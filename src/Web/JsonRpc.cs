/*
 * Handles a JSON command sent by POST. The body is decoded with the shared response encoding, and
 * the request URI picks the request type to deserialize. The request then runs, and its
 * ActionResponse is serialized back into the response body. Protocol errors (wrong verb, empty
 * body, unknown URI) are thrown to the caller, while errors raised while executing the request
 * become a negative-status response.
 */
using System;
using System.Threading.Tasks;
using System.Text;
using System.IO;
using Newtonsoft.Json;

using TelriTra.Web.JSON;

namespace TelriTra.Web
{
    class JsonRpc
    {
        public async Task call(HttpRequest request, Stream responseBody)
        {
            if (request.method != eRequestMethod.POST)
                throw new Exception("Only the POST HTTP verb is supported.");
            if (null == request.body || request.body.Length <= 0)
                throw new Exception("The request has no body.");

            var requestString = HttpResponse.encoding.GetString(request.body, 0, request.body.Length);

            RequestBase chosen = null;

            // Each URI is distinct, so at most one branch sets chosen; a URI that is not listed
            // leaves it null.
            if ("/json/pushButton" == request.requestUri)
                chosen = JsonConvert.DeserializeObject<PushButtonRequest>(requestString);
            if ("/json/setValue" == request.requestUri)
                chosen = JsonConvert.DeserializeObject<SetValueRequest>(requestString);
            if ("/json/getValue" == request.requestUri)
                chosen = JsonConvert.DeserializeObject<GetValueRequest>(requestString);
            if ("/json/appendValue" == request.requestUri)
                chosen = JsonConvert.DeserializeObject<AppendValueRequest>(requestString);
            if ("/json/goBack" == request.requestUri)
                chosen = JsonConvert.DeserializeObject<GoBackRequest>(requestString);
            if ("/json/click" == request.requestUri)
                chosen = JsonConvert.DeserializeObject<ClickRequest>(requestString);

            if (null == chosen)
                throw new Exception("Unknown request.");

            ActionResponse response = null;

            try
            {
                // Requests that touch controls are sent to the GUI thread and awaited there; other
                // requests run on the current thread.
                if (chosen.requiresGuiThread)
                    response = await Global.runOnGuiThread<ActionResponse>(chosen.Execute);
                else
                    response = chosen.Execute();
            }
            catch (Exception ex)
            {
                response = ActionResponse.exception(ex);
            }

            // A response is written whether Execute succeeded or threw.
            var responseString = JsonConvert.SerializeObject(response);

            await Global.WriteAsync(responseBody, HttpResponse.encoding.GetBytes(responseString));
        }
    }
}
