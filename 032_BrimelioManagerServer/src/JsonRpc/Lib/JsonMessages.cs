using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brimelio.Manager.Server.JsonRpc.Lib
{
    /// <summary>
    /// The error object of a JSON-RPC 2.0 response.
    /// </summary>
    public class JsonRpcException
    {
        public const int PARSE_ERROR = -32700;
        public const int INVALID_REQUEST = -32600;
        public const int METHOD_NOT_FOUND = -32601;
        public const int INVALID_PARAMS = -32602;
        public const int INTERNAL_ERROR = -32603;

        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("data", NullValueHandling = NullValueHandling.Ignore)]
        public object Data { get; set; }

        public JsonRpcException() { }

        public JsonRpcException(int code, string message, object data = null)
        {
            Code = code;
            Message = message;
            Data = data;
        }
    }

    /// <summary>
    /// A JSON-RPC 2.0 request. One made with an id expects a response; one without is a
    /// notification.
    /// </summary>
    public class JsonRequest
    {
        private static long _lastId;

        [JsonProperty("jsonrpc")]
        public string JsonRpc { get; set; } = "2.0";

        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("params", NullValueHandling = NullValueHandling.Ignore)]
        public object Params { get; set; }

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public object Id { get; set; }

        public JsonRequest() { }

        /// <summary>
        /// With withId set, the request gets the next id of this process (a long).
        /// </summary>
        public JsonRequest(bool withId)
        {
            if (withId)
                Id = Interlocked.Increment(ref _lastId);
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// True for a JSON object, or an array of them, each with a "method".
        /// </summary>
        public static bool IsValidRequest(string json)
        {
            var token = JsonMessage.Parse(json);
            return token != null && JsonMessage.Items(token).Length > 0 && JsonMessage.Items(token).All(o => o != null && o["method"] != null);
        }
    }

    /// <summary>
    /// A JSON-RPC 2.0 response: a result or an error for the request of the same id.
    /// </summary>
    public class JsonResponse
    {
        [JsonProperty("jsonrpc")]
        public string JsonRpc { get; set; } = "2.0";

        [JsonProperty("result", NullValueHandling = NullValueHandling.Ignore)]
        public object Result { get; set; }

        [JsonProperty("error", NullValueHandling = NullValueHandling.Ignore)]
        public JsonRpcException Error { get; set; }

        [JsonProperty("id")]
        public object Id { get; set; }

        /// <summary>
        /// True for a JSON object, or an array of them, each with an "id" and a "result" or an
        /// "error", and no "method".
        /// </summary>
        public static bool IsValidResponse(string json)
        {
            var token = JsonMessage.Parse(json);
            return token != null && JsonMessage.Items(token).Length > 0 && JsonMessage.Items(token).All(o => o != null && o["method"] == null
                && o["id"] != null && (o["result"] != null || o["error"] != null));
        }

        /// <summary>
        /// Parses one response or a batch. An integer id comes back as a long, the type JsonRequest
        /// gives its ids.
        /// </summary>
        public static bool TryParse(string json, out JsonResponse[] responses)
        {
            responses = null;
            var token = JsonMessage.Parse(json);
            if (token == null)
                return false;
            try
            {
                responses = JsonMessage.Items(token).Select(o => new JsonResponse
                {
                    Result = o["result"],
                    Error = o["error"]?.Type == JTokenType.Object ? o["error"].ToObject<JsonRpcException>() : null,
                    Id = (o["id"] as JValue)?.Value
                }).ToArray();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    internal static class JsonMessage
    {
        public static JToken Parse(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return null;
            try
            {
                var token = JToken.Parse(json);
                return token.Type == JTokenType.Object || token.Type == JTokenType.Array ? token : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static JObject[] Items(JToken token)
        {
            return token is JArray array ? array.Select(t => t as JObject).ToArray() : new[] { (JObject)token };
        }
    }
}
