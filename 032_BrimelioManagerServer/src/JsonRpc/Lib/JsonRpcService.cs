using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brimelio.Manager.Server.JsonRpc.Lib
{
    /// <summary>
    /// Names a public method of a <see cref="JsonRpcService"/> as a JSON-RPC method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class JsonRpcMethodAttribute : Attribute
    {
        public string JsonMethodName { get; }

        public JsonRpcMethodAttribute(string jsonMethodName = null)
        {
            JsonMethodName = jsonMethodName;
        }
    }

    /// <summary>
    /// Base of a JSON-RPC service: creating an instance registers its [JsonRpcMethod] methods with
    /// <see cref="JsonRpcProcessor"/>; a later instance replaces methods of the same name.
    /// </summary>
    public abstract class JsonRpcService
    {
        protected JsonRpcService()
        {
            foreach (var method in GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                var attribute = method.GetCustomAttribute<JsonRpcMethodAttribute>();
                if (attribute != null)
                    JsonRpcProcessor.Register(attribute.JsonMethodName ?? method.Name, this, method);
            }
        }
    }

    /// <summary>
    /// The context object of the request being handled on this thread (for a WebSocket request,
    /// its WebSocketContext).
    /// </summary>
    public class JsonRpcContext
    {
        private static readonly ThreadLocal<JsonRpcContext> _current = new ThreadLocal<JsonRpcContext>();

        public object Value { get; }

        private JsonRpcContext(object value)
        {
            Value = value;
        }

        public static JsonRpcContext Current()
        {
            return _current.Value ?? new JsonRpcContext(null);
        }

        internal static void Set(object value)
        {
            _current.Value = value == null ? null : new JsonRpcContext(value);
        }
    }

    /// <summary>
    /// One JSON-RPC text to process. When processing ends, Result holds the response text (empty
    /// when every request was a notification) and the callback runs.
    /// </summary>
    public class JsonRpcStateAsync : IAsyncResult
    {
        private readonly AsyncCallback _callback;
        private readonly ManualResetEvent _done = new ManualResetEvent(false);

        public JsonRpcStateAsync(AsyncCallback callback, object asyncState)
        {
            _callback = callback;
            AsyncState = asyncState;
        }

        public string JsonRpc { get; set; }

        public string Result { get; set; }

        public object AsyncState { get; }

        public WaitHandle AsyncWaitHandle => _done;

        public bool CompletedSynchronously => false;

        public bool IsCompleted { get; private set; }

        internal void SetCompleted()
        {
            IsCompleted = true;
            _done.Set();
            _callback?.Invoke(this);
        }
    }

    /// <summary>
    /// Runs JSON-RPC requests against the registered service methods.
    /// </summary>
    public static class JsonRpcProcessor
    {
        private static readonly ConcurrentDictionary<string, Tuple<object, MethodInfo>> _methods =
            new ConcurrentDictionary<string, Tuple<object, MethodInfo>>();

        internal static void Register(string name, object service, MethodInfo method)
        {
            _methods[name] = Tuple.Create(service, method);
        }

        /// <summary>
        /// Processes the request text on a pool thread with context as the JsonRpcContext value.
        /// The callback runs only when there is a response to send.
        /// </summary>
        public static void Process(JsonRpcStateAsync state, object context = null)
        {
            Task.Factory.StartNew(() =>
            {
                state.Result = Process(state.JsonRpc, context);
                if (!string.IsNullOrEmpty(state.Result))
                    state.SetCompleted();
            });
        }

        /// <summary>
        /// Returns the response text for a request or a batch; empty for notifications only.
        /// </summary>
        public static string Process(string json, object context)
        {
            var token = JsonMessage.Parse(json);
            if (token == null)
                return JsonConvert.SerializeObject(new JsonResponse { Error = new JsonRpcException(JsonRpcException.PARSE_ERROR, "Parse error") });

            var responses = JsonMessage.Items(token).Select(o => Invoke(o, context)).Where(r => r != null).ToArray();
            if (responses.Length == 0)
                return "";
            return token is JArray ? JsonConvert.SerializeObject(responses) : JsonConvert.SerializeObject(responses[0]);
        }

        private static JsonResponse Invoke(JObject request, object context)
        {
            if (request == null || request["method"]?.Type != JTokenType.String)
                return new JsonResponse { Error = new JsonRpcException(JsonRpcException.INVALID_REQUEST, "Invalid Request") };

            var id = (request["id"] as JValue)?.Value;
            var response = new JsonResponse { Id = id };
            try
            {
                if (!_methods.TryGetValue((string)request["method"], out var target))
                {
                    response.Error = new JsonRpcException(JsonRpcException.METHOD_NOT_FOUND, "Method not found", (string)request["method"]);
                }
                else
                {
                    object[] args;
                    if (!TryBind(target.Item2.GetParameters(), request["params"], out args))
                    {
                        response.Error = new JsonRpcException(JsonRpcException.INVALID_PARAMS, "Invalid params");
                    }
                    else
                    {
                        JsonRpcContext.Set(context);
                        try
                        {
                            response.Result = target.Item2.Invoke(target.Item1, args);
                        }
                        finally
                        {
                            JsonRpcContext.Set(null);
                        }
                    }
                }
            }
            catch (TargetInvocationException ex)
            {
                response.Error = new JsonRpcException(JsonRpcException.INTERNAL_ERROR, ex.InnerException?.Message ?? ex.Message);
            }
            catch (Exception ex)
            {
                response.Error = new JsonRpcException(JsonRpcException.INTERNAL_ERROR, ex.Message);
            }

            // A notification (no id) gets no response.
            return id == null ? null : response;
        }

        /// <summary>
        /// Binds params given by position (array) or by name (object); a missing parameter takes
        /// its default value, or null.
        /// </summary>
        private static bool TryBind(ParameterInfo[] parameters, JToken param, out object[] args)
        {
            args = new object[parameters.Length];
            try
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    JToken value = null;
                    if (param is JArray array)
                        value = i < array.Count ? array[i] : null;
                    else if (param is JObject obj)
                        value = obj.GetValue(parameters[i].Name, StringComparison.OrdinalIgnoreCase);

                    if (value == null || value.Type == JTokenType.Null)
                        args[i] = parameters[i].HasDefaultValue ? parameters[i].DefaultValue
                            : parameters[i].ParameterType.IsValueType ? Activator.CreateInstance(parameters[i].ParameterType) : null;
                    else
                        args[i] = value.ToObject(parameters[i].ParameterType);
                }
                return param == null || param.Type == JTokenType.Array || param.Type == JTokenType.Object;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
