using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using Brimelio.SecureAgent.Entities;

namespace Brimelio.SecureAgent
{
    /// <summary>
    /// Represents a client for interacting with the Brimelio Agent API.
    /// </summary>
    public class GaldaVioApiClient : IDisposable
    {
        private static readonly Regex _baseUrlRegex = new Regex("^(?<scheme>https?)?(?:://)?(?<host>\\[[^\\]/]+\\]|[0-9a-f]*:[0-9a-f]*:[0-9a-f:.]*|[^/:]+):?(?<port>\\d+)?/?.*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Every route starts with '/', so it resolves from the host root and any path on
        /// BaseAddress is ignored. The setter builds BaseAddress without a path anyway.
        /// </summary>
        private const string _defaultApiBase = "/api/GaldaVioAgent";
        /// <summary>
        /// All ordinary API calls share this client and its timeout. Long transfers and process
        /// waits use the separate client below.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// This client is created on first use with an infinite HttpClient timeout. Each request
        /// using it is bounded by its own CancellationTokenSource instead.
        /// </summary>
        private HttpClient _fileTransferHttpClient;
        /// <summary>
        /// This lock guards creation of the transfer client, the Authorization copy onto it, and
        /// its disposal.
        /// </summary>
        private readonly object _fileTransferHttpClientLock = new object();
        /// <summary>
        /// Null means not yet known, true means a begin call succeeded, and false means the agent
        /// answered 404/405. Once false it stays false for this instance.
        /// </summary>
        private bool? _chunkedUploadSupported;

        /// <summary>
        /// Upload max-chunk-size used when the payload exceeds the Cloud Connector proxy's per-request
        /// limit (128 MiB of encoded data per round trip). The cloud ships a
        /// <c>Transfer-Encoding: chunked</c> request body when the declared <c>Content-Length</c>
        /// exceeds 128 MiB; the server's IIS proxy (JSONProxyUtility.forwardToRestService) copies
        /// the body into JSON-serialization buffers and therefore triggers OutOfMemoryException and
        /// HTTP 500 for bodies larger than 128 MiB. Each chunk here is well under that limit.
        /// </summary>
        private const int CloudProxySafeUploadChunkBytes = 16 * 1024 * 1024;

        /// <summary>
        /// Relay transit model used to size generic RPC timeouts. In practice the cloud proxy path
        /// can approach ~2 Mbps, but using that as a floor plus extra timeout slack makes failures
        /// unacceptably slow. Keeping this aligned with the worst observed proxy throughput yields
        /// much earlier failures when a relay upload does stall.
        /// </summary>
        private const long RelayAssumedEncodedBytesPerSecond = 131072; // 128 KiB/s
        /// <summary>
        /// A fixed number of seconds is added to every size-based estimate. Any positive payload
        /// therefore gets at least 120 s before the floor comparison.
        /// </summary>
        private const int FileTransferOverheadSeconds = 120;

        /// <summary>
        /// The base address of the Brimelio Agent API (hostname, IPv4 or IPv6, and parsed port).
        /// </summary>
        public string BaseAddress
        {
            get => _httpClient?.BaseAddress?.Authority ?? string.Empty;
            set
            {
                // The readonly client is assigned in the constructor before this setter is first
                // called, so the guard matters only if that order changes.
                if (_httpClient != null)
                {
                    // Validate and set the base URL
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        Match match = _baseUrlRegex.Match(value.Trim(' ', '/', '\\'));
                        // Input that does not match leaves the current BaseAddress unchanged, with
                        // no error and no log.
                        if (match.Success)
                        {
                            // A missing scheme defaults to https, and the scheme is lower-cased
                            // before use.
                            UriBuilder uriBuilder = new UriBuilder()
                            {
                                Scheme = match.Groups["scheme"].Success ? match.Groups["scheme"].Value.ToLower() : "https",
                                Host = match.Groups["host"].Value
                            };
                            // Without a port in the text, UriBuilder uses the scheme's default,
                            // 443 for https or 80 for http. The regex only allows digits, so
                            // int.Parse can throw only on a value too large for an int.
                            if (match.Groups["port"].Success)
                                uriBuilder.Port = int.Parse(match.Groups["port"].Value);
                            _httpClient.BaseAddress = uriBuilder.Uri;
                        }
                    }
                    else
                    {
                        // A blank value clears BaseAddress. After that, requests with relative
                        // routes fail until a new address is set.
                        _httpClient.BaseAddress = null;
                    }
                }
            }
        }

        /// <summary>
        /// The authentication token for API requests.
        /// </summary>
        public string AuthToken
        {
            // Only the token part is returned, never the "Bearer " scheme word.
            get => _httpClient?.DefaultRequestHeaders?.Authorization?.Parameter ?? string.Empty;
            set
            {
                if (_httpClient != null)
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        // A null or empty value removes the header, so later calls go out
                        // unauthenticated.
                        _httpClient.DefaultRequestHeaders.Authorization = null; // Clear authorization header
                    }
                    else
                    {
                        // A pasted "Bearer xyz" value is reduced to "xyz" so the header does not
                        // read "Bearer Bearer xyz". The match ignores case.
                        if (value.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                            value = value.Substring("Bearer ".Length).Trim();
                        // Only the shared client is updated here. The transfer client picks up the
                        // new header the next time GetFileTransferHttpClient runs.
                        _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", value);
                    }
                }
            }
        }

        /// <summary>
        /// Indicates whether the client is authorized to access the API.
        /// </summary>
        public bool Authorized { get; private set; }


        /// <summary>
        /// Agent ID retrieved from the API.
        /// </summary>
        public string Id { get; private set; } = string.Empty;

        /// <summary>
        /// Agent Name (e.g. computer name) retrieved from the API.
        /// </summary>
        public string Name { get; private set; } = string.Empty;

        /// <summary>
        /// Agent IP address retrieved from the API.
        /// </summary>
        public string Address { get; private set; } = string.Empty;

        /// <summary>
        /// Base information about the agent.
        /// </summary>
        public string BaseInfo => $"({BaseAddress}{(!string.IsNullOrWhiteSpace(Id) ? $", {Id}" : "")}{(!string.IsNullOrWhiteSpace(Name) ? $", {Name}" : "")})";

        /// <summary>
        /// Formats an error message based on the HTTP status code and error text.
        /// </summary>
        public static string ErrorMessage(System.Net.HttpStatusCode code, string error)
        {
            // For example, NotFound with " no key " gives (NotFound : "no key"). An empty or blank
            // error gives just (NotFound).
            return $"({code}{(!string.IsNullOrWhiteSpace(error) ? " : \"" + error.Trim() + "\"" : "")})";
        }

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="GaldaVioApiClient"/> class.
        /// </summary>
        /// <param name="hostOrAddress">The hostname or IP address of the Brimelio Agent.</param>
        /// <param name="port">The port the API is hosted on (0 keeps the address's port).</param>
        /// <param name="timeout">Connection timeout in seconds.</param>
        public GaldaVioApiClient(string hostOrAddress, int port = 0, int timeout = 30)
        {
            // A whitespace-only host is rejected as well. The exception type is
            // ArgumentNullException in every case.
            if (string.IsNullOrWhiteSpace(hostOrAddress)) throw new ArgumentNullException(nameof(hostOrAddress));
            var handler = new System.Net.Http.HttpClientHandler();
            _httpClient = new HttpClient(handler);
            // The host goes through the BaseAddress setter for parsing. Text the regex cannot
            // match leaves BaseAddress null.
            BaseAddress = hostOrAddress;
            if (port > 0)
            {
                UriBuilder uriBuilder = new UriBuilder(_httpClient.BaseAddress) { Port = port };
                _httpClient.BaseAddress = uriBuilder.Uri;
            }
            // The timeout parameter is in seconds; any value of zero or below falls through to the
            // settings value.
            if (timeout > 0)
            {
                _httpClient.Timeout = TimeSpan.FromSeconds(timeout);
            }
            else
            {
                // DiscoveryTimeout is read as milliseconds, unlike the timeout parameter, which is
                // in seconds.
                _httpClient.Timeout = TimeSpan.FromMilliseconds(MgrSettings.Instance.DiscoveryTimeout); // If no timeout specified, use default discovery timeout
            }
            // These default headers are copied by hand onto the file-transfer client. Change both
            // places together.
            _httpClient.DefaultRequestHeaders.Add("Accept", "*/*");
            _httpClient.DefaultRequestHeaders.Add("User-Agent", "GaldaVioApiClient/1.0");
        }

        /// <summary>
        /// Opens the connection to the Brimelio Agent API, retrieving initial information and authorizing the client.
        /// </summary>
        /// <returns>True if connection was successful; otherwise, false.</returns>
        public async Task<bool> OpenConnectionAsync()
        {
            // The order matters: reachability first, then Id, Name and Address, then
            // authentication. A failure at any step returns false, and the properties fetched so
            // far keep their values.
            try
            {
                // Check API status
                if (!await PingAsync())
                {
                    ServerLog.LogError("(" + this.BaseAddress + ") Unable to connect to GaldaVioAgent API.");
                    return false;
                }

                // Retrieve and store initial information
                Id = await GetIdAsync();
                // Null only means the request failed or threw. An empty body from a successful
                // call is accepted as the Id.
                if (Id == null)
                {
                    return false; // Failed to retrieve ID
                }

                Name = await GetComputerNameAsync();
                if (Name == null)
                {
                    return false; // Failed to retrieve computer name
                }

                Address = await GetIPAsync();
                if (Address == null)
                {
                    return false; // Failed to retrieve IP address
                }

                // Authenticate with the API using the secured token provided
                if (!await AuthenticateAsync())
                {
                    // Authentication runs with empty credentials here, and Authorized stays false
                    // on this path.
                    return false; // Failed to authenticate
                }

                return true;
            }
            catch (Exception e)
            {
                // Because each helper catches its own errors, this handler mostly sees exceptions
                // thrown outside those calls.
                ServerLog.LogException(e, true, BaseInfo + " Error opening connection to GaldaVioAgent API.");
                return false;
            }
        }

        /// <summary>
        /// Opens a connection to the Brimelio Agent API on the specified host and port.
        /// </summary>
        /// <param name="hostOrAddress">The hostname or IP address of the Brimelio Agent.</param>
        /// <param name="port">The port the API is hosted on (0 keeps the address's port).</param>
        /// <param name="timeout">Connection timeout in seconds.</param>
        /// <returns>A new instance of <see cref="GaldaVioApiClient"/>, or null if connection failed.</returns>
        public static GaldaVioApiClient OpenConnection(string hostOrAddress, int port = 0, int timeout = 30)
        {
            GaldaVioApiClient client = new GaldaVioApiClient(hostOrAddress, port, timeout);
            // This blocks the calling thread until the whole open sequence finishes.
            if (client.OpenConnectionAsync().ConfigureAwait(false).GetAwaiter().GetResult())
            {
                return client;
            }
            // When opening fails, null is returned and the constructed client is not handed to the
            // caller.
            return null;
        }
        #endregion

        #region Authentication / Available API methods
        /// <summary>
        /// Authenticates with the API and stores the authorization token.
        /// </summary>
        /// <param name="username">The username for authentication.</param>
        /// <param name="password">The password for authentication.</param>
        /// <returns>True if authentication was successful; otherwise, false.</returns>
        public async Task<bool> AuthenticateAsync(string username = "", string password = "")
        {
            try
            {
                // With the default arguments the body is {"username":"","password":""}.
                var jsonContent = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new { username = username, password = password }), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/authenticate", jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    string token = await response.Content.ReadAsStringAsync();
                    if (!string.IsNullOrWhiteSpace(token))
                    {
                        // The body is a JSON string literal, so the surrounding quotes are
                        // stripped. For example, "\"abc\"" becomes abc. Setting the token through
                        // AuthToken also strips a leading "Bearer ".
                        AuthToken = token.Trim('"');
                        // The assignment both records the state and returns it.
                        return Authorized = true;
                    }
                    ServerLog.LogError(BaseInfo + " Authentication failed: Empty token received.");
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Authentication failed. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error authenticating with GaldaVioAgent API.");
            }
            // Every failure path sets Authorized to false, even if it was true before. The
            // Authorization header from an earlier success is left in place.
            return Authorized = false;
        }

        /// <summary>
        /// Checks if the client is currently authorized to access the API.
        /// </summary>
        /// <returns>True if authorized; otherwise, false.</returns>
        public async Task<bool> IsAuthorizedAsync()
        {
            try
            {
                // Any success status counts as authorized; the body is only logged.
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/is-authorized");
                if (response.IsSuccessStatusCode)
                {
                    string value = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug(BaseInfo + $" Response: {value}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Authorization check failed. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error checking authorization status.");
            }
            return false;
        }

        /// <summary>
        /// Pings the Brimelio Agent API to check if it's reachable.
        /// </summary>
        /// <returns>True if the API is reachable; otherwise, false.</returns>
        public async Task<bool> PingAsync()
        {
            try
            {
                // Any success status counts as reachable; the body is only logged.
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/ping");
                if (response.IsSuccessStatusCode)
                {
                    string value = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug(BaseInfo + $" Ping response: {value}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Ping failed. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error pinging GaldaVioAgent API.");
            }
            return false;
        }

        /// <summary>
        /// Gets system information from the Brimelio Agent.
        /// </summary>
        /// <returns>System information data if successful, null otherwise.</returns>
        public async Task<ExpandoObject> GetInfoAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/info");
                if (response.IsSuccessStatusCode)
                {
                    string json = await response.Content.ReadAsStringAsync();
                    var settings = new JsonSerializerSettings();
                    // This converter turns nested JSON objects into ExpandoObject and arrays into
                    // lists, so callers can read the result dynamically all the way down.
                    settings.Converters.Add(new ExpandoObjectConverter());
                    return JsonConvert.DeserializeObject<ExpandoObject>(json, settings);
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to get system information. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error getting system information.");
            }
            return null;
        }

        /// <summary>
        /// Gets the unique identifier (ID) of the Brimelio Agent.
        /// </summary>
        /// <returns>The agent's ID if successful; otherwise, null.</returns>
        public async Task<string> GetIdAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/get-id");
                if (response.IsSuccessStatusCode)
                {
                    // The body is returned as raw text, with no JSON decoding and no trimming.
                    return await response.Content.ReadAsStringAsync();
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to get system ID. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error getting system ID.");
            }
            return null;
        }

        /// <summary>
        /// Gets the computer name of the Brimelio Agent.
        /// </summary>
        /// <returns>The computer name if successful; otherwise, null.</returns>
        public async Task<string> GetComputerNameAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/get-computer-name");
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to get computer name. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error getting computer name.");
            }
            return null;
        }

        /// <summary>
        /// Gets the MAC address of the Brimelio Agent.
        /// </summary>
        /// <returns>The MAC address if successful; otherwise, null.</returns>
        public async Task<string> GetMacAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/get-mac");
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to get MAC address. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error getting MAC address.");
            }
            return null;
        }

        /// <summary>
        /// Gets the IP address of the Brimelio Agent.
        /// </summary>
        /// <returns>The IP address if successful; otherwise, null.</returns>
        public async Task<string> GetIPAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/get-ip");
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to get IP address. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error getting IP address.");
            }
            return null;
        }

        /// <summary>
        /// Gets detailed system information from the Brimelio Agent.
        /// </summary>
        /// <returns>System information object if successful; otherwise, null.</returns>
        public async Task<SysInfo> GetSysInfoAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/get-sysinfo");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<SysInfo>(jsonResult);
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to get system information. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error getting system information.");
            }
            return null;
        }

        /// <summary>
        /// Gets operating system version information from the Brimelio Agent.
        /// </summary>
        /// <returns>OS version information object if successful; otherwise, null.</returns>
        public async Task<OsVersionInfo> GetOsVersionAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/get-osversion");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<OsVersionInfo>(jsonResult);
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to get OS version information. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error getting OS version information.");
            }
            return null;
        }

        /// <summary>
        /// Determines if the Brimelio Agent's operating system is 64-bit.
        /// </summary>
        /// <returns>True if 64-bit; otherwise, false.</returns>
        public bool Is64Bit()
        {
            try
            {
                // This is a blocking call. Failure, an unparseable body and a real 32-bit answer
                // all return false.
                HttpResponseMessage response = _httpClient.GetAsync($"{_defaultApiBase}/get-is64bit").ConfigureAwait(false).GetAwaiter().GetResult();
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    // bool.TryParse accepts true or false in any case, with surrounding
                    // whitespace, but not a quoted JSON string.
                    if (bool.TryParse(jsonResult, out bool result))
                    {
                        return result;
                    }
                }
                else
                {
                    string error = response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    ServerLog.LogError(BaseInfo + " Failed to determine if agent OS is 64-bit. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error determining if agent OS is 64-bit.");
            }
            return false;
        }

        /// <summary>
        /// Gets the value of an environment variable from the Brimelio Agent.
        /// </summary>
        /// <param name="varName">The name of the environment variable.</param>
        /// <returns>The environment variable value if found; otherwise, null.</returns>
        public async Task<string> GetEnvVarAsync(string varName)
        {
            try
            {
                // Uri.EscapeDataString throws on null. A null name ends in the general catch and
                // returns null, as a missing variable would.
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/get-env-var?varName={Uri.EscapeDataString(varName)}");
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to get environment variable \"{varName}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error getting environment variable \"{varName}\".");
            }
            return null;
        }
        #endregion

        #region Registry
        /// <summary>
        /// Gets a registry value from the specified path and name.
        /// </summary>
        /// <param name="keyPath">The registry key path.</param>
        /// <param name="valueName">The registry value name.</param>
        /// <returns>The registry value object if found; otherwise, null.</returns>
        public async Task<RegValue> GetRegValueAsync(string keyPath, string valueName)
        {
            try
            {
                // Both query values are escaped, so backslashes in key paths are sent as %5C. A
                // null argument makes the escape throw, which the general catch turns into null.
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/registry/get-value?keyPath={Uri.EscapeDataString(keyPath)}&valueName={Uri.EscapeDataString(valueName)}");
                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<RegValue>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to get registry value [{keyPath}] \"{valueName}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error getting registry value [{keyPath}] \"{valueName}\".");
            }
            return null;
        }

        /// <summary>
        /// Gets a DWORD (integer) value from the registry.
        /// </summary>
        /// <param name="keyPath">The registry key path.</param>
        /// <param name="valueName">The registry value name.</param>
        /// <returns>The integer value if found; otherwise, 0.</returns>
        public async Task<int> GetRegDwordAsync(string keyPath, string valueName)
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/registry/get-dword?keyPath={Uri.EscapeDataString(keyPath)}&valueName={Uri.EscapeDataString(valueName)}");
                if (response.IsSuccessStatusCode)
                {
                    string resultString = await response.Content.ReadAsStringAsync();
                    // A value of zero, an unparseable body and a failed call all return 0 and
                    // cannot be told apart.
                    return int.TryParse(resultString, out var intResult) ? intResult : 0;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to get registry dword value [{keyPath}] \"{valueName}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error getting registry dword value [{keyPath}] \"{valueName}\".");
            }
            return 0;
        }

        /// <summary>
        /// Gets a string value from the registry.
        /// </summary>
        /// <param name="keyPath">The registry key path.</param>
        /// <param name="valueName">The registry value name.</param>
        /// <returns>The string value if found; otherwise, null.</returns>
        public async Task<string> GetRegStringAsync(string keyPath, string valueName)
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/registry/get-string?keyPath={Uri.EscapeDataString(keyPath)}&valueName={Uri.EscapeDataString(valueName)}");
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to get registry string value [{keyPath}] \"{valueName}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error getting registry string value [{keyPath}] \"{valueName}\".");
            }
            return null;
        }

        /// <summary>
        /// Sets a registry value with the specified details.
        /// </summary>
        /// <param name="regValue">The registry value to set.</param>
        /// <returns>The updated registry value object if successful; otherwise, null.</returns>
        public async Task<RegValue> SetRegValueAsync(RegValue regValue)
        {
            try
            {
                StringContent jsonContent = new StringContent(JsonConvert.SerializeObject(regValue), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/registry/set-value", jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<RegValue>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to set registry value [{regValue.KeyPath}] \"{regValue.Name}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error setting registry value [{regValue.KeyPath}] \"{regValue.Name}\".");
            }
            return null;
        }

        /// <summary>
        /// Sets a DWORD (integer) value in the registry.
        /// </summary>
        /// <param name="keyPath">The registry key path.</param>
        /// <param name="valueName">The registry value name.</param>
        /// <param name="dwordValue">The integer value to set.</param>
        /// <returns>True if successful; otherwise, false.</returns>
        public async Task<bool> SetRegDwordAsync(string keyPath, string valueName, int dwordValue)
        {
            try
            {
                // The DWORD goes in the query as decimal text. For example, -1 is sent as "-1".
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/registry/set-dword?keyPath={Uri.EscapeDataString(keyPath)}&valueName={Uri.EscapeDataString(valueName)}&intString={Uri.EscapeDataString(dwordValue.ToString())}", null);
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to set registry dword value [{keyPath}] \"{valueName}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error setting registry dword value [{keyPath}] \"{valueName}\".");
            }
            return false;
        }

        /// <summary>
        /// Sets a string value in the registry.
        /// </summary>
        /// <param name="keyPath">The registry key path.</param>
        /// <param name="valueName">The registry value name.</param>
        /// <param name="stringValue">The string value to set.</param>
        /// <returns>True if successful; otherwise, false.</returns>
        public async Task<bool> SetRegStringAsync(string keyPath, string valueName, string stringValue)
        {
            try
            {
                // The whole string value travels in the query string, so very long values make
                // very long URLs.
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/registry/set-string?keyPath={Uri.EscapeDataString(keyPath)}&valueName={Uri.EscapeDataString(valueName)}&stringValue={Uri.EscapeDataString(stringValue)}", null);
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to set registry string value [{keyPath}] \"{valueName}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error setting registry string value [{keyPath}] \"{valueName}\".");
            }
            return false;
        }

        /// <summary>
        /// Deletes a value from the registry.
        /// </summary>
        /// <param name="keyPath">The registry key path.</param>
        /// <param name="valueName">The registry value name.</param>
        /// <returns>True if successful; otherwise, false.</returns>
        public async Task<bool> DeleteRegValueAsync(string keyPath, string valueName)
        {
            try
            {
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/registry/delete-value?keyPath={Uri.EscapeDataString(keyPath)}&valueName={Uri.EscapeDataString(valueName)}", null);
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to delete registry value [{keyPath}] \"{valueName}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error deleting registry value [{keyPath}] \"{valueName}\".");
            }
            return false;
        }

        /// <summary>
        /// Exports a registry key and all its subkeys and values from the Brimelio Agent.
        /// </summary>
        /// <param name="keyPath">The registry key path to export.</param>
        /// <returns>The registry key data if successful; otherwise, null.</returns>
        public async Task<RegKey> ExportRegKeyAsync(string keyPath)
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/registry/export-key?keyPath={Uri.EscapeDataString(keyPath)}");
                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<RegKey>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to export registry key [{keyPath}]. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error exporting registry key [{keyPath}].");
            }
            return null;
        }

        /// <summary>
        /// Imports a registry key and all its subkeys and values to the Brimelio Agent.
        /// </summary>
        /// <param name="regKeyData">The registry key data to import.</param>
        /// <returns>True if successful; otherwise, false.</returns>
        public async Task<bool> ImportRegKeyAsync(RegKey regKeyData)
        {
            try
            {
                StringContent jsonContent = new StringContent(JsonConvert.SerializeObject(regKeyData), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/registry/import-key", jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to import registry key [{regKeyData.Path}]. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error importing registry key [{regKeyData.Path}].");
            }
            return false;
        }
        #endregion

        #region Process
        /// <summary>
        /// Uploads a file and starts a process from it on the Brimelio Agent.
        /// </summary>
        /// <param name="filePath">Path to the file to upload.</param>
        /// <param name="targetPath">Target path where the file will be saved on the agent.</param>
        /// <param name="cmdLineArgs">Command line arguments for the process.</param>
        /// <returns>Process information if successful; otherwise, null.</returns>
        public async Task<ProcessInfo> UploadAndExecuteAsync(string filePath, string targetPath = null, string cmdLineArgs = null)
        {
            MultipartFormDataContent content = null;
            CancellationTokenSource transferCts = null;
            List<Stream> openedStreams = new List<Stream>();
            FileInfo outFileInfo = null;
            TimeSpan transferTimeout = TimeSpan.Zero;
            try
            {
                // FileInfo does not check that the file exists. For a missing file, the Length
                // read on the next line throws FileNotFoundException, which the general catch
                // turns into null.
                outFileInfo = new FileInfo(filePath);
                transferCts = CreateFileTransferCancellation(outFileInfo.Length, out transferTimeout);
                content = new MultipartFormDataContent();
                // Add TargetPath and CmdLineArgs as string contents (strings are copied; no file stream needed).
                if (!string.IsNullOrEmpty(targetPath))
                {
                    content.Add(new StringContent(targetPath), "TargetPath");
                }
                if (!string.IsNullOrEmpty(cmdLineArgs))
                {
                    content.Add(new StringContent(cmdLineArgs), "CmdLineArgs");
                }
                // Stream the file directly into the request body instead of loading the whole file
                // into a byte[] (which creates a huge Large-Object-Heap array and triggers OOM for
                // packages ~hundreds of MB). The orchestrator may externally-handle into BlobStorage,
                // so memory must stay bounded by the stream buffer size.
                FileStream fileStream = File.OpenRead(filePath);
                openedStreams.Add(fileStream);
                // The 1 MB buffer sets how much of the file is held in memory at a time while
                // copying into the request. Memory use stays at the buffer size, not the file
                // size.
                StreamContent streamContent = new StreamContent(fileStream, 1048576); // 1 MB copy buffer
                // With the length declared, the multipart body can carry a Content-Length instead
                // of being sent chunked. The proxy limit described above depends on this.
                streamContent.Headers.ContentLength = outFileInfo.Length;
                content.Add(streamContent, "File", Path.GetFileName(filePath));
                // This request goes out on the file-transfer client with the size-based token. The
                // shared client's timeout would cut off large packages.
                HttpResponseMessage response = await GetFileTransferHttpClient().PostAsync($"{_defaultApiBase}/process/upload-and-run", content, transferCts.Token);
                // A non-success status becomes HttpRequestException. That is caught by the general
                // catch, logged, and ends in null.
                response.EnsureSuccessStatusCode();
                string jsonResult = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<ProcessInfo>(jsonResult);
            }
            catch (TaskCanceledException tce)
            {
                // This handler must stay before the general catch, because a general handler
                // listed first would absorb cancellations and lose the size and timeout details.
                ServerLog.LogError($"{BaseInfo} UploadAndExecuteAsync timed out/canceled after {transferTimeout.TotalSeconds:0}s. File='{filePath}', Size={outFileInfo?.Length ?? 0} bytes, TargetPath='{targetPath ?? ""}'.");
                ServerLog.LogException(tce, true, BaseInfo ?? "");
                return null;
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error uploading and executing '{filePath}'.");
            }
            finally
            {
                // Dispose in order: content (references streams) first, then any opened streams,
                // then the cancellation source.
                content?.Dispose();
                transferCts?.Dispose();
                foreach (Stream stream in openedStreams)
                {
                    // Errors while disposing are swallowed so every opened stream still gets its
                    // dispose call.
                    try { stream?.Dispose(); } catch { }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs a process as the SYSTEM user on the Brimelio Agent.
        /// </summary>
        /// <param name="request">Process start request information.</param>
        /// <returns>Process information if successful; otherwise, null.</returns>
        public async Task<ProcessInfo> RunProcessAsSystemAsync(ProcessStartRequest request)
        {
            CancellationTokenSource waitCts = null;
            TimeSpan waitTimeout = TimeSpan.Zero;
            try
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                // Without WaitForExit, the shared client and its short timeout are used, and
                // waitTimeout stays zero.
                HttpClient client = _httpClient;
                CancellationToken cancellationToken = CancellationToken.None;
                // When WaitForExit is requested the agent blocks for the process lifetime, so
                // the shared API client's short HTTP timeout must be widened.
                if (request?.WaitForExit == true)
                {
                    // With WaitForExit the request stays open for the remote process's whole life.
                    // It therefore moves to the infinite-timeout client and is bounded only by a
                    // token of at least two hours.
                    waitCts = CreateProcessWaitCancellation(out waitTimeout);
                    client = GetFileTransferHttpClient();
                    cancellationToken = waitCts.Token;
                    ServerLog.LogDebug($"{BaseInfo} RunProcessAsSystemAsync waiting for exit (timeout={waitTimeout.TotalSeconds:0}s).");
                }
                // The inner handler keeps cancellation separate from other errors so the log shows
                // the wait limit and whether WaitForExit was set.
                try
                {
                    HttpResponseMessage response = await client.PostAsync($"{_defaultApiBase}/process/run-as-system", content, cancellationToken);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<ProcessInfo>(jsonResult);
                    }
                    else
                    {
                        string error = await response.Content.ReadAsStringAsync();
                        ServerLog.LogError(BaseInfo + " Failed to run process as system. " + ErrorMessage(response.StatusCode, error));
                    }
                }
                catch (TaskCanceledException tce)
                {
                    ServerLog.LogError($"{BaseInfo} RunProcessAsSystemAsync timed out/canceled after {waitTimeout.TotalSeconds:0}s (WaitForExit={request?.WaitForExit == true}).");
                    ServerLog.LogException(tce, true, BaseInfo ?? "");
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error running process as system.");
            }
            finally
            {
                // The wait token source exists only when WaitForExit was requested; otherwise this
                // does nothing.
                waitCts?.Dispose();
            }
            return null;
        }

        /// <summary>
        /// Runs a process as the logged-in user on the Brimelio Agent.
        /// </summary>
        /// <param name="request">Process start request information.</param>
        /// <returns>Process information if successful; otherwise, null.</returns>
        public async Task<ProcessInfo> RunProcessAsLoggedInUserAsync(ProcessStartRequest request)
        {
            CancellationTokenSource waitCts = null;
            TimeSpan waitTimeout = TimeSpan.Zero;
            try
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                HttpClient client = _httpClient;
                CancellationToken cancellationToken = CancellationToken.None;
                // When WaitForExit is requested the agent blocks for the process lifetime, so
                // the shared API client's short HTTP timeout must be widened.
                if (request?.WaitForExit == true)
                {
                    // This follows RunProcessAsSystemAsync: only a request that waits for exit
                    // gets the long token and the infinite-timeout client.
                    waitCts = CreateProcessWaitCancellation(out waitTimeout);
                    client = GetFileTransferHttpClient();
                    cancellationToken = waitCts.Token;
                    ServerLog.LogDebug($"{BaseInfo} RunProcessAsLoggedInUserAsync waiting for exit (timeout={waitTimeout.TotalSeconds:0}s).");
                }
                try
                {
                    HttpResponseMessage response = await client.PostAsync($"{_defaultApiBase}/process/run-as-logged-in-user", content, cancellationToken);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<ProcessInfo>(jsonResult);
                    }
                    else
                    {
                        string error = await response.Content.ReadAsStringAsync();
                        ServerLog.LogError(BaseInfo + " Failed to run process as logged-in user. " + ErrorMessage(response.StatusCode, error));
                    }
                }
                catch (TaskCanceledException tce)
                {
                    ServerLog.LogError($"{BaseInfo} RunProcessAsLoggedInUserAsync timed out/canceled after {waitTimeout.TotalSeconds:0}s (WaitForExit={request?.WaitForExit == true}).");
                    ServerLog.LogException(tce, true, BaseInfo ?? "");
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error running process as logged-in user.");
            }
            finally
            {
                waitCts?.Dispose();
            }
            return null;
        }

        /// <summary>
        /// Runs a process as a specific user on the Brimelio Agent.
        /// </summary>
        /// <param name="request">Process as user request information (domain, credentials, etc.).</param>
        /// <returns>Process information if successful; otherwise, null.</returns>
        public async Task<ProcessInfo> RunProcessAsUserAsync(ProcessStartWithLogonRequest request)
        {
            CancellationTokenSource waitCts = null;
            TimeSpan waitTimeout = TimeSpan.Zero;
            try
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                HttpClient client = _httpClient;
                CancellationToken cancellationToken = CancellationToken.None;
                // When WaitForExit is requested the agent blocks for the process lifetime, so
                // the shared API client's short HTTP timeout must be widened.
                if (request?.WaitForExit == true)
                {
                    // This follows the other RunProcess methods: only a request that waits for
                    // exit gets the long token and the infinite-timeout client.
                    waitCts = CreateProcessWaitCancellation(out waitTimeout);
                    client = GetFileTransferHttpClient();
                    cancellationToken = waitCts.Token;
                    ServerLog.LogDebug($"{BaseInfo} RunProcessAsUserAsync waiting for exit (timeout={waitTimeout.TotalSeconds:0}s).");
                }
                try
                {
                    HttpResponseMessage response = await client.PostAsync($"{_defaultApiBase}/process/run-as-user", content, cancellationToken);
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonResult = await response.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<ProcessInfo>(jsonResult);
                    }
                    else
                    {
                        string error = await response.Content.ReadAsStringAsync();
                        ServerLog.LogError(BaseInfo + $" Failed to run process as user \"{request.UserName}\". " + ErrorMessage(response.StatusCode, error));
                    }
                }
                catch (TaskCanceledException tce)
                {
                    ServerLog.LogError($"{BaseInfo} RunProcessAsUserAsync timed out/canceled after {waitTimeout.TotalSeconds:0}s (WaitForExit={request?.WaitForExit == true}).");
                    ServerLog.LogException(tce, true, BaseInfo ?? "");
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error running process as user \"{request?.UserName}\".");
            }
            finally
            {
                waitCts?.Dispose();
            }
            return null;
        }

        /// <summary>
        /// Kills a process by its process ID on the Brimelio Agent.
        /// </summary>
        /// <param name="processId">The process ID to kill.</param>
        /// <returns>True if successful; otherwise, false.</returns>
        public async Task<bool> KillProcessByIdAsync(int processId)
        {
            try
            {
                // Process ids are numbers and need no escaping.
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/process/kill?processId={processId}", null);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully killed process with ID {processId}. Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError($"{BaseInfo} Failed to kill process with ID {processId}. {ErrorMessage(response.StatusCode, error)}");
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, $"{BaseInfo} Error killing process with ID {processId}.");
            }
            return false;
        }

        /// <summary>
        /// Kills all processes with the specified name on the Brimelio Agent.
        /// </summary>
        /// <param name="processName">The name of the process(es) to kill.</param>
        /// <returns>True if successful; otherwise, false.</returns>
        public async Task<bool> KillProcessByNameAsync(string processName)
        {
            try
            {
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/process/kill-by-name?processName={Uri.EscapeDataString(processName)}", null);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully killed process(es) with name \"{processName}\". Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError($"{BaseInfo} Failed to kill process(es) with name \"{processName}\". {ErrorMessage(response.StatusCode, error)}");
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, $"{BaseInfo} Error killing process(es) with name \"{processName}\".");
            }
            return false;
        }

        /// <summary>
        /// Gets a list of all processes running on the Brimelio Agent.
        /// </summary>
        /// <param name="sortOrder">The order to sort the processes (name or id).</param>
        /// <returns>A list of process information objects.</returns>
        public async Task<List<ProcessListItem>> GetProcessesAsync(ProcessSortOrder sortOrder = ProcessSortOrder.None)
        {
            try
            {
                // The enum is sent by name, for example sortOrder=None.
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/process/get-all?sortOrder={sortOrder}");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<List<ProcessListItem>>(jsonResult);
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError($"{BaseInfo} Failed to get process list. {ErrorMessage(response.StatusCode, error)}");
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, $"{BaseInfo} Error getting process list.");
            }
            return null;
        }
        #endregion

        #region Service
        /// <summary>
        /// Checks if a service exists on the Brimelio Agent.
        /// </summary>
        /// <param name="serviceName">The name of the service to check.</param>
        /// <returns>True if the service exists; otherwise, false.</returns>
        public async Task<bool> ServiceExistsAsync(string serviceName)
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/services/exists?serviceName={Uri.EscapeDataString(serviceName)}");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    // A failed call, an unparseable body and a real "false" all return false.
                    return bool.TryParse(jsonResult, out bool result) && result;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to check if service \"{serviceName}\" exists. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error checking if service \"{serviceName}\" exists.");
            }
            return false;
        }

        /// <summary>
        /// Gets the current status of a service on the Brimelio Agent.
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        /// <returns>The service status if successful; otherwise, null.</returns>
        public async Task<System.ServiceProcess.ServiceControllerStatus?> GetServiceStatusAsync(string serviceName)
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/services/get-status?serviceName={Uri.EscapeDataString(serviceName)}");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    // Json.NET accepts the status as a number or as the member name in quotes.
                    // Anything else throws and returns null.
                    return JsonConvert.DeserializeObject<System.ServiceProcess.ServiceControllerStatus>(jsonResult);
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to get status for service \"{serviceName}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error getting status for service \"{serviceName}\".");
            }
            return null;
        }

        /// <summary>
        /// Starts a service on the Brimelio Agent.
        /// </summary>
        /// <param name="serviceName">The name of the service to start.</param>
        /// <param name="timeoutSeconds">Number of seconds to wait for the service to start (default: 30).</param>
        /// <returns>True if started successfully; otherwise, false.</returns>
        public async Task<bool> StartServiceAsync(string serviceName, int timeoutSeconds = 30)
        {
            try
            {
                // timeout_seconds tells the agent how long to wait for the service. The HTTP
                // request is still bounded separately by the shared client's timeout.
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/services/start?serviceName={Uri.EscapeDataString(serviceName)}&timeout_seconds={timeoutSeconds}", null);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully started service \"{serviceName}\". Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError($"{BaseInfo} Failed to start service \"{serviceName}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, $"{BaseInfo} Error starting service \"{serviceName}\".");
            }
            return false;
        }

        /// <summary>
        /// Stops a service on the Brimelio Agent.
        /// </summary>
        /// <param name="serviceName">The name of the service to stop.</param>
        /// <param name="timeoutSeconds">Number of seconds to wait for the service to stop (default: 30).</param>
        /// <returns>True if stopped successfully; otherwise, false.</returns>
        public async Task<bool> StopServiceAsync(string serviceName, int timeoutSeconds = 30)
        {
            try
            {
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/services/stop?serviceName={Uri.EscapeDataString(serviceName)}&timeout_seconds={timeoutSeconds}", null);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully stopped service \"{serviceName}\". Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError($"{BaseInfo} Failed to stop service \"{serviceName}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, $"{BaseInfo} Error stopping service \"{serviceName}\".");
            }
            return false;
        }

        /// <summary>
        /// Restarts a service on the Brimelio Agent.
        /// </summary>
        /// <param name="serviceName">The name of the service to restart.</param>
        /// <param name="timeoutSeconds">Number of seconds to wait for the service to restart (default: 60).</param>
        /// <returns>True if restarted successfully; otherwise, false.</returns>
        public async Task<bool> RestartServiceAsync(string serviceName, int timeoutSeconds = 60)
        {
            try
            {
                // Restart defaults to 60 s on the agent side, but the HTTP call still uses the
                // shared client's timeout.
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/services/restart?serviceName={Uri.EscapeDataString(serviceName)}&timeout_seconds={timeoutSeconds}", null);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully restarted service \"{serviceName}\". Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError($"{BaseInfo} Failed to restart service \"{serviceName}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, $"{BaseInfo} Error restarting service \"{serviceName}\".");
            }
            return false;
        }
        #endregion

        #region System
        /// <summary>
        /// Gets the name of the currently logged in user on the Brimelio Agent.
        /// </summary>
        /// <returns>The username if successful; otherwise, null.</returns>
        public async Task<string> GetActiveUserAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/system/get-active-user");
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to get active user. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error getting active user.");
            }
            return null;
        }

        /// <summary>
        /// Checks if the currently active user on the Brimelio Agent is an administrator.
        /// </summary>
        /// <returns>True if the active user is an admin; otherwise, false.</returns>
        public async Task<bool> IsActiveUserAdminAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/system/is-active-user-admin");
                if (response.IsSuccessStatusCode)
                {
                    string value = await response.Content.ReadAsStringAsync();
                    // A failed call and a non-admin user both return false.
                    return bool.TryParse(value, out bool isAdmin) && isAdmin;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to check if active user is admin. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error checking if active user is admin.");
            }
            return false;
        }

        /// <summary>
        /// Gets a list of local users on the Brimelio Agent.
        /// </summary>
        /// <returns>A list of user account information objects.</returns>
        public async Task<List<UserAccountInfo>> GetLocalUsersAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/system/get-local-users");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<List<UserAccountInfo>>(jsonResult);
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to get local users. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error getting local users.");
            }
            return null;
        }

        /// <summary>
        /// Checks if a local administrator account exists on the Brimelio Agent.
        /// </summary>
        /// <returns>True if a local admin exists; otherwise, false.</returns>
        public async Task<bool> LocalAdminExistsAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/system/local-admin-exists");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Local admin existence check response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to check if local admin exists. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error checking if local admin exists.");
            }
            return false;
        }

        /// <summary>
        /// Checks if a local user account exists on the Brimelio Agent.
        /// </summary>
        /// <param name="username">The username to check.</param>
        /// <returns>True if the user exists; otherwise, false.</returns>
        public async Task<bool> LocalUserExistsAsync(string username)
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/system/local-user-exists?username={Uri.EscapeDataString(username)}");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Local user \"{username}\" existence check response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to check if local user \"{username}\" exists. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error checking if local user \"{username}\" exists.");
            }
            return false;
        }

        /// <summary>
        /// Gets detailed information about local administrator accounts on the Brimelio Agent.
        /// </summary>
        /// <returns>A list of user account information objects for administrators.</returns>
        public async Task<List<UserAccountInfo>> GetLocalAdminInfoAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/system/get-local-admin-info");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<List<UserAccountInfo>>(jsonResult);
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to get local admin info. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error getting local admin info.");
            }
            return null;
        }

        /// <summary>
        /// Enables the default administrator account on the Brimelio Agent.
        /// </summary>
        /// <param name="username">The username of the account to enable.</param>
        /// <returns>True if enabled successfully; otherwise, false.</returns>
        public async Task<bool> EnableDefaultAdminAsync(string username)
        {
            try
            {
                // The name is sent as a JSON string literal. For example, admin becomes "admin",
                // and null is sent as "".
                StringContent jsonContent = new StringContent(JsonConvert.SerializeObject(username ?? ""), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/system/enable-default-admin", jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully enabled default admin \"{username}\". Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to enable default admin \"{username}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error enabling default admin \"{username}\".");
            }
            return false;
        }

        /// <summary>
        /// Sets the password for the default administrator account on the Brimelio Agent.
        /// </summary>
        /// <param name="password">The new password.</param>
        /// <returns>True if password was set successfully; otherwise, false.</returns>
        public async Task<bool> SetDefaultAdminPasswordAsync(string password)
        {
            try
            {
                // The password is sent in the body as a JSON string, not in the URL.
                StringContent jsonContent = new StringContent(JsonConvert.SerializeObject(password ?? ""), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/system/set-default-admin-password", jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully set default admin password. Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to set default admin password. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error setting default admin password.");
            }
            return false;
        }

        /// <summary>
        /// Adds or enables a local user account on the Brimelio Agent.
        /// </summary>
        /// <param name="request">Add user request information.</param>
        /// <returns>True if successful; otherwise, false.</returns>
        public async Task<bool> AddOrEnableLocalUserAsync(AddUserRequest request)
        {
            try
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/system/add-enable-local-user", content);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully added/enabled local user \"{request.Username}\". Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to add/enable local user \"{request.Username}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error adding/enabling local user \"{request.Username}\".");
            }
            return false;
        }

        /// <summary>
        /// Sets the password for a local user account on the Brimelio Agent.
        /// </summary>
        /// <param name="request">User credentials request information.</param>
        /// <returns>True if password was set successfully; otherwise, false.</returns>
        public async Task<bool> SetLocalUserPasswordAsync(UserCredsRequest request)
        {
            try
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/system/set-local-user-password", content);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully set password for local user \"{request.Username}\". Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to set password for local user \"{request.Username}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error setting password for local user \"{request.Username}\".");
            }
            return false;
        }

        /// <summary>
        /// Removes a local user account from the Brimelio Agent.
        /// </summary>
        /// <param name="username">The username to remove.</param>
        /// <returns>True if removed successfully; otherwise, false.</returns>
        public async Task<bool> RemoveLocalUserAsync(string username)
        {
            try
            {
                StringContent jsonContent = new StringContent(JsonConvert.SerializeObject(username ?? ""), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/system/remove-local-user", jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully removed local user \"{username}\". Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to remove local user \"{username}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error removing local user \"{username}\".");
            }
            return false;
        }

        /// <summary>
        /// Disables a local user account on the Brimelio Agent.
        /// </summary>
        /// <param name="username">The username to disable.</param>
        /// <returns>True if disabled successfully; otherwise, false.</returns>
        public async Task<bool> DisableLocalUserAsync(string username)
        {
            try
            {
                StringContent jsonContent = new StringContent(JsonConvert.SerializeObject(username ?? ""), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/system/disable-local-user", jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully disabled local user \"{username}\". Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to disable local user \"{username}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error disabling local user \"{username}\".");
            }
            return false;
        }

        /// <summary>
        /// Gets the current auto-logon settings from the Brimelio Agent.
        /// </summary>
        /// <returns>Auto-logon settings object if successful; otherwise, null.</returns>
        public async Task<AutoLogonSettings> GetAutoLogonSettingsAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/system/get-autologon-settings");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<AutoLogonSettings>(jsonResult);
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to get auto-logon settings. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error getting auto-logon settings.");
            }
            return null;
        }

        /// <summary>
        /// Sets the auto-logon settings on the Brimelio Agent.
        /// </summary>
        /// <param name="settings">Auto-logon settings to apply.</param>
        /// <returns>True if settings were applied successfully; otherwise, false.</returns>
        public async Task<bool> SetAutoLogonSettingsAsync(AutoLogonSettings settings)
        {
            try
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(settings), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/system/set-autologon-settings", content);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully set auto-logon settings. Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to set auto-logon settings. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error setting auto-logon settings.");
            }
            return false;
        }

        /// <summary>
        /// Logs off the currently logged in user on the Brimelio Agent.
        /// </summary>
        /// <returns>True if user was logged off successfully; otherwise, false.</returns>
        public async Task<bool> LogoffUserAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/system/logoff-user", null);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully logged off user. Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to log off user. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error logging off user.");
            }
            return false;
        }

        /// <summary>
        /// Reboots the Brimelio Agent system.
        /// </summary>
        /// <returns>True if reboot was initiated successfully; otherwise, false.</returns>
        public async Task<bool> SystemRebootAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/system/reboot", null);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully initiated system reboot. Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to initiate system reboot. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error initiating system reboot.");
            }
            return false;
        }

        /// <summary>
        /// Shuts down the Brimelio Agent system.
        /// </summary>
        /// <returns>True if shutdown was initiated successfully; otherwise, false.</returns>
        public async Task<bool> SystemShutdownAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/system/shutdown", null);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully initiated system shutdown. Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to initiate system shutdown. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error initiating system shutdown.");
            }
            return false;
        }

        /// <summary>
        /// Sets the computer name of the Brimelio Agent.
        /// </summary>
        /// <param name="newComputerName">The new computer name.</param>
        /// <returns>True if name was changed successfully; otherwise, false.</returns>
        public async Task<bool> SetComputerNameAsync(string newComputerName)
        {
            try
            {
                // The new name travels in the query string, escaped.
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/system/set-computername?newComputerName={Uri.EscapeDataString(newComputerName)}", null);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully set computer name to \"{newComputerName}\". Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to set computer name to \"{newComputerName}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error setting computer name to \"{newComputerName}\".");
            }
            return false;
        }

        /// <summary>
        /// Gets domain membership information from the Brimelio Agent.
        /// </summary>
        /// <returns>Domain membership information if successful; otherwise, null.</returns>
        public async Task<DomainMembershipInfo> GetDomainMembershipAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/system/get-domain-membership");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<DomainMembershipInfo>(jsonResult);
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to get domain membership information. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error getting domain membership information.");
            }
            return null;
        }

        /// <summary>
        /// Joins the Brimelio Agent to a domain.
        /// </summary>
        /// <param name="request">Domain join request information.</param>
        /// <returns>True if joined successfully; otherwise, false.</returns>
        public async Task<bool> JoinDomainAsync(JoinDomainRequest request)
        {
            try
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/system/join-domain", content);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully joined domain \"{request.DomainName}\". Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to join domain \"{request.DomainName}\". " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error joining domain \"{request.DomainName}\".");
            }
            return false;
        }

        /// <summary>
        /// Renames the Brimelio Agent in a domain.
        /// </summary>
        /// <param name="request">Rename request information.</param>
        /// <returns>True if renamed successfully; otherwise, false.</returns>
        public async Task<bool> RenameInDomainAsync(RenameRequest request)
        {
            try
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/system/rename-in-domain", content);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully renamed computer to \"{request.NewName}\" in domain. Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + $" Failed to rename computer to \"{request.NewName}\" in domain. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error renaming computer to \"{request.NewName}\" in domain.");
            }
            return false;
        }

        /// <summary>
        /// Unjoins the Brimelio Agent from a domain.
        /// </summary>
        /// <param name="request">Unjoin domain request information.</param>
        /// <returns>True if unjoined successfully; otherwise, false.</returns>
        public async Task<bool> UnjoinDomainAsync(UnjoinDomainRequest request)
        {
            try
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/system/unjoin-domain", content);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully unjoined domain. Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to unjoin domain. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error unjoining domain.");
            }
            return false;
        }

        /// <summary>
        /// Determines if PXE boot is enabled on the Brimelio Agent.
        /// </summary>
        /// <returns>True if PXE boot is enabled; otherwise, false.</returns>
        public async Task<bool> IsPxeBootEnabled()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/system/is-pxeboot-enabled");
                if (response.IsSuccessStatusCode)
                {
                    string pxeResponse = await response.Content.ReadAsStringAsync();
                    if (!string.IsNullOrWhiteSpace(pxeResponse))
                    {
                        ServerLog.LogDebug(BaseInfo + " IsPxeBootEnabled response: " + pxeResponse);
                        // Only the text true, in any case, counts. Any other non-empty body yields
                        // false.
                        return pxeResponse.Equals("true", StringComparison.OrdinalIgnoreCase);
                    }
                    else
                    {
                        // An empty success body is treated as an error and also yields false.
                        ServerLog.LogError(BaseInfo + " IsPxeBootEnabled empty response.");
                    }
                }
                else
                {
                    // Log error if response status code is not OK
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError($"{BaseInfo} Failed to determine if PXE boot enabled. Status code: {response.StatusCode} - {error}");
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo ?? "");
            }
            return false;
        }

        /// <summary>
        /// Enables PXE boot on the Brimelio Agent.
        /// </summary>
        public async Task<bool> EnablePxeBootAsync()
        {
            return await ApplyPxeBootAsync("enable-pxeboot", "enable");
        }

        /// <summary>
        /// Prepares PXE boot on a managed-interface agent so it can recover without a firewall rule
        /// for its network interface; serverless agents receive recovery PXE boot through the firewall.
        /// </summary>
        public async Task<bool> PreparePxeRecoveryAsync()
        {
            return await ApplyPxeBootAsync("prepare-pxe-recovery", "prepare for recovery");
        }

        /// <summary>
        /// This is the shared POST for the PXE routes. The route is appended under /system/, and
        /// actionName is used only in the failure log.
        /// </summary>
        private async Task<bool> ApplyPxeBootAsync(string route, string actionName)
        {
            try
            {
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/system/{route}", null);
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        // The body is only logged. Any success status returns true.
                        ServerLog.LogDebug($"{BaseInfo} {result}");
                    }
                    return true;
                }
                // Log error if response status code is not OK
                string error = await response.Content.ReadAsStringAsync();
                ServerLog.LogError($"{BaseInfo} Failed to {actionName} PXE boot. Status code: {response.StatusCode} - {error}");
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo ?? "");
            }
            return false;
        }

        /// <summary>
        /// Disables PXE boot on the Brimelio Agent.
        /// </summary>
        public async Task<bool> DisablePxeBootAsync()
        {
            return await ApplyPxeBootAsync("disable-pxeboot", "disable");
        }

        /// <summary>
        /// Checks if Universal Write Filter (UWF) is enabled on the Brimelio Agent.
        /// </summary>
        /// <returns>True if UWF is enabled; otherwise, false.</returns>
        public async Task<bool> IsUwfEnabledAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/uwf/isenabled");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    // The body must be a JSON boolean. Anything else throws and returns false, the
                    // same as a failed call.
                    return JsonConvert.DeserializeObject<bool>(jsonResult);
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to check if UWF is enabled. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error checking if UWF is enabled.");
            }
            return false;
        }

        /// <summary>
        /// Enables Universal Write Filter (UWF) on the Brimelio Agent.
        /// </summary>
        /// <returns>True if UWF is now enabled; otherwise, false.</returns>
        public async Task<bool> EnableUwfAsync()
        {
            try
            {
                // The UWF enable and disable routes are called with GET. The result is the agent's
                // JSON boolean, not just the HTTP status.
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/uwf/enable");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<bool>(jsonResult);
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to enable UWF. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error enabling UWF.");
            }
            return false;
        }

        /// <summary>
        /// Disables Universal Write Filter (UWF) on the Brimelio Agent.
        /// </summary>
        /// <returns>True if UWF is now disabled; otherwise, false.</returns>
        public async Task<bool> DisableUwfAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/uwf/disable");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<bool>(jsonResult);
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to disable UWF. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error disabling UWF.");
            }
            return false;
        }

        /// <summary>
        /// Checks if UWF servicing is enabled on the Brimelio Agent.
        /// </summary>
        /// <returns>True if UWF servicing is enabled; otherwise, false.</returns>
        public async Task<bool> IsUwfServicingEnabledAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/uwfservicing/isenabled");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<bool>(jsonResult);
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to check if UWF servicing is enabled. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error checking if UWF servicing is enabled.");
            }
            return false;
        }

        /// <summary>
        /// Enables UWF servicing mode on the Brimelio Agent.
        /// </summary>
        /// <returns>True if UWF servicing is now enabled; otherwise, false.</returns>
        public async Task<bool> EnableUwfServicingAsync()
        {
            try
            {
                // The servicing routes follow the UWF pattern: GET requests with a JSON boolean
                // result.
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/uwfservicing/enable");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<bool>(jsonResult);
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to enable UWF servicing. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error enabling UWF servicing.");
            }
            return false;
        }

        /// <summary>
        /// Disables UWF servicing mode on the Brimelio Agent.
        /// </summary>
        /// <returns>True if UWF servicing is now disabled; otherwise, false.</returns>
        public async Task<bool> DisableUwfServicingAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/uwfservicing/disable");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<bool>(jsonResult);
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to disable UWF servicing. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error disabling UWF servicing.");
            }
            return false;
        }
        #endregion

        #region VNC
        /// <summary>
        /// Checks if the VNC prompt is enabled on the Brimelio Agent.
        /// </summary>
        /// <returns>True if VNC prompt is enabled; otherwise, false.</returns>
        public async Task<bool> IsVncPromptEnabledAsync()
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"{_defaultApiBase}/vnc/prompt-enabled");
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<bool>(jsonResult);
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to check if VNC prompt is enabled. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error checking if VNC prompt is enabled.");
            }
            return false;
        }

        /// <summary>
        /// Sets whether the VNC prompt is enabled on the Brimelio Agent.
        /// </summary>
        /// <param name="enable">True to enable, false to disable.</param>
        /// <returns>True if setting was applied successfully; otherwise, false.</returns>
        public async Task<bool> SetVncPromptEnabledAsync(bool enable)
        {
            try
            {
                // bool.ToString gives "True" or "False", so that capitalised text is what the
                // agent receives.
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/vnc/set-prompt-enabled?enable={enable}", null);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully {(enable ? "enabled" : "disabled")} VNC prompt. Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to set VNC prompt enabled. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error setting VNC prompt enabled.");
            }
            return false;
        }

        /// <summary>
        /// Configures the VNC prompt settings on the Brimelio Agent.
        /// </summary>
        /// <param name="settings">VNC prompt settings to apply.</param>
        /// <returns>True if configuration was applied successfully; otherwise, false.</returns>
        public async Task<bool> ConfigureVncPromptAsync(VncPromptSettings settings)
        {
            try
            {
                // The settings object is serialized whole as the JSON body.
                StringContent content = new StringContent(JsonConvert.SerializeObject(settings), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await _httpClient.PostAsync($"{_defaultApiBase}/vnc/configure-vnc-prompt", content);
                if (response.IsSuccessStatusCode)
                {
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully configured VNC prompt. Response: {jsonResult}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError(BaseInfo + " Failed to configure VNC prompt. " + ErrorMessage(response.StatusCode, error));
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + " Error configuring VNC prompt.");
            }
            return false;
        }
        #endregion

        #region File Transfer
        /// <summary>
        /// Computes a file-transfer timeout that accommodates base64 + JSON framing and the
        /// observed Cloud Connector relay throughput for the given payload, bounded by fallback.
        /// </summary>
        private static TimeSpan GetFileTransferTimeout(long totalBytes, TimeSpan fallbackTimeout)
        {
            // A caller's fallback that is not positive is replaced by AgentRpcTimeoutSeconds.
            // Every size-based estimate is then compared against this value.
            TimeSpan baseTimeout = fallbackTimeout > TimeSpan.Zero
                ? fallbackTimeout
                : TimeSpan.FromSeconds(MgrSettings.Instance.AgentRpcTimeoutSeconds);

            // An empty or unknown size gets only the base timeout, with no transit or overhead
            // allowance.
            if (totalBytes <= 0) return baseTimeout;

            // Payload is base64-encoded inside JSON (4/3 expansion). Allow the relay a floor rate
            // plus fixed overhead for proxy handshake and disk I/O on the remote agent.
            double encodedBytes = totalBytes * (4.0 / 3.0);
            // The wait is encoded bytes at 128 KiB/s plus 120 s. For example, 100 MiB gives
            // 104857600 × 4/3 ≈ 139810133 bytes / 131072 ≈ 1066.7 s + 120 s ≈ 1186.7 s. From about
            // 664 MiB upward, the result reaches the two-hour ceiling.
            TimeSpan computed = TimeSpan.FromSeconds((encodedBytes / RelayAssumedEncodedBytesPerSecond) + FileTransferOverheadSeconds);

            // Keep a generous ceiling to avoid runaway waits; enough for a multi-GB MelsaRel package over the slowest expected relay.
            if (computed > FileTransferMaxTimeout) computed = FileTransferMaxTimeout;

            // The ceiling applies only to the computed value. A base timeout longer than two hours
            // is returned unchanged, so the result is never below the base timeout.
            return computed > baseTimeout ? computed : baseTimeout;
        }

        /// <summary>
        /// Returns a dedicated HttpClient for long-running file transfers so the shared
        /// _httpClient's small per-request timeout does not abort large uploads. The returned
        /// client shares the same BaseAddress, default headers and auth token as _httpClient.
        /// </summary>
        private HttpClient GetFileTransferHttpClient()
        {
            // One lock covers lazy creation, the header copy and disposal, so two callers never
            // build two clients and Dispose cannot race with creation.
            lock (_fileTransferHttpClientLock)
            {
                // The client is built once per instance. BaseAddress is copied only at this
                // moment, so a later change to the BaseAddress property does not reach file
                // transfers that already created this client.
                if (_fileTransferHttpClient == null)
                {
                    // The client gets its own handler, so transfers use a separate connection pool
                    // from ordinary API calls.
                    var handler = new System.Net.Http.HttpClientHandler();
                    _fileTransferHttpClient = new HttpClient(handler)
                    {
                        BaseAddress = _httpClient.BaseAddress,
                        Timeout = Timeout.InfiniteTimeSpan // per-request timeout controlled by CancellationTokenSource
                    };
                    // These headers mirror the ones set in the constructor. Keep the two lists the
                    // same so the agent sees one client identity on both paths.
                    _fileTransferHttpClient.DefaultRequestHeaders.Add("Accept", "*/*");
                    _fileTransferHttpClient.DefaultRequestHeaders.Add("User-Agent", "GaldaVioApiClient/1.0");
                    // Without Expect: 100-continue, the body is sent immediately instead of
                    // waiting for an interim response before each large upload.
                    _fileTransferHttpClient.DefaultRequestHeaders.ExpectContinue = false;
                }
                // The Authorization header is copied on every call, not only at creation, so a
                // token refreshed through AuthToken or AuthenticateAsync applies to the next
                // transfer.
                _fileTransferHttpClient.DefaultRequestHeaders.Authorization = _httpClient.DefaultRequestHeaders.Authorization;
                return _fileTransferHttpClient;
            }
        }

        /// <summary>
        /// Returns a CancellationTokenSource for process operations that block until the agent
        /// process exits; the shared API client's short HTTP timeout would otherwise abort
        /// RunProcessAs*Async calls wrapping long-running commands (e.g. MSI installs).
        /// </summary>
        private static readonly TimeSpan ProcessWaitMaxTimeout = TimeSpan.FromHours(2);

        /// <summary>
        /// The result is the larger of two hours and the shared client's timeout. With the usual 30
        /// s shared timeout this is always two hours.
        /// </summary>
        private CancellationTokenSource CreateProcessWaitCancellation(out TimeSpan waitTimeout)
        {
            // An infinite shared timeout (-1 ms) is not above zero, so AgentRpcTimeoutSeconds is
            // used in its place for the comparison.
            TimeSpan rpcTimeout = _httpClient.Timeout > TimeSpan.Zero
                ? _httpClient.Timeout
                : TimeSpan.FromSeconds(MgrSettings.Instance.AgentRpcTimeoutSeconds);
            waitTimeout = ProcessWaitMaxTimeout;
            if (rpcTimeout > waitTimeout) waitTimeout = rpcTimeout;
            // The token source starts counting at construction. It must be created right before
            // the request it bounds, and the caller disposes it.
            return new CancellationTokenSource(waitTimeout);
        }

        /// <summary>
        /// Returns a CancellationTokenSource bounding the given transfer size, making sure to
        /// never be shorter than the shared API client's timeout.
        /// </summary>
        private CancellationTokenSource CreateFileTransferCancellation(long totalBytes, out TimeSpan transferTimeout)
        {
            // The shared timeout is passed as the fallback, so a transfer timeout is never shorter
            // than an ordinary API call's timeout.
            TimeSpan rpcTimeout = _httpClient.Timeout > TimeSpan.Zero
                ? _httpClient.Timeout
                : TimeSpan.FromSeconds(MgrSettings.Instance.AgentRpcTimeoutSeconds);
            transferTimeout = GetFileTransferTimeout(totalBytes, rpcTimeout);
            // The debug line is written only when the size actually extended the wait. Small
            // payloads keep the shared timeout without logging.
            if (transferTimeout > rpcTimeout)
            {
                ServerLog.LogDebug($"{BaseInfo} Using extended file-transfer timeout of {transferTimeout.TotalSeconds:0}s (rpc={rpcTimeout.TotalSeconds:0}s, payload={totalBytes} bytes).");
            }
            return new CancellationTokenSource(transferTimeout);
        }

        /// <summary>Upper bound for a file transfer request, even on slow proxy relays.</summary>
        private static readonly TimeSpan FileTransferMaxTimeout = TimeSpan.FromHours(2);

        /// <summary>
        /// Minimum per-chunk timeout for chunked uploads.
        /// </summary>
        private static readonly TimeSpan ChunkRequestMinTimeout = TimeSpan.FromMinutes(10);

        /// <summary>
        /// Per-chunk timeout rule: a size-based estimate, raised to at least 10 minutes, then
        /// capped at 2 hours. Unlike GetFileTransferTimeout, the cap here also limits a shared
        /// timeout longer than two hours.
        /// </summary>
        private TimeSpan GetChunkRequestTimeout(long payloadBytes)
        {
            TimeSpan rpcTimeout = _httpClient.Timeout > TimeSpan.Zero
                ? _httpClient.Timeout
                : TimeSpan.FromSeconds(MgrSettings.Instance.AgentRpcTimeoutSeconds);
            TimeSpan computed = GetFileTransferTimeout(payloadBytes, rpcTimeout);
            // The 10-minute floor lets a single 16 MiB chunk stall far longer than its roughly 290
            // s estimate before being cancelled.
            if (computed < ChunkRequestMinTimeout) computed = ChunkRequestMinTimeout;
            if (computed > FileTransferMaxTimeout) computed = FileTransferMaxTimeout;
            return computed;
        }

        /// <summary>
        /// Uploads a file to the Brimelio Agent.
        /// </summary>
        /// <param name="filePath">Path to the file to upload.</param>
        /// <param name="targetPath">Target path where the file will be saved on the agent.</param>
        /// <returns>True if upload was successful; otherwise, false.</returns>
        public async Task<bool> UploadFileAsync(string filePath, string targetPath = null)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                // A missing source file is reported here, before any request is made. Otherwise
                // the FileInfo.Length read further down would throw FileNotFoundException.
                if (!fileInfo.Exists)
                {
                    ServerLog.LogError($"{BaseInfo} UploadFileAsync source file not found ('{filePath}').");
                    return false;
                }

                // Files larger than the Cloud Connector proxy's per-request limit cannot be sent in
                // one request (the hop IIS-buffers such bodies and OOMs). Use resumable chunked
                // upload when the agent supports it, and fall back to the single-request path when
                // it does not (older agents return 404 for the chunked endpoints).
                if (fileInfo.Length > CloudProxySafeUploadChunkBytes && _chunkedUploadSupported != false)
                {
                    // Chunked upload is tried only for files above 16 MiB, and only while the
                    // agent has not already reported the chunked endpoints as missing. A file of
                    // exactly 16 MiB (16777216 bytes) goes as a single request.
                    ChunkedUploadAttempt chunkedResult = await UploadFileChunkedAsync(fileInfo, targetPath).ConfigureAwait(false);
                    if (chunkedResult == ChunkedUploadAttempt.Unsupported)
                    {
                        // The fallback happens only when begin returned 404 or 405. The file is
                        // then sent whole, through the same single-request path used for small
                        // files.
                        return await UploadFileSingleAsync(fileInfo, targetPath).ConfigureAwait(false);
                    }
                    // A real chunked failure returns false without resending the whole file as one
                    // large body. That body would exceed the proxy limit the chunking exists to
                    // stay under.
                    return chunkedResult == ChunkedUploadAttempt.Succeeded;
                }

                return await UploadFileSingleAsync(fileInfo, targetPath).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Exceptions that UploadFileSingleAsync does not catch itself land here and become
                // false. That method catches only TaskCanceledException.
                ServerLog.LogException(e, true, BaseInfo ?? "");
            }
            return false;
        }

        /// <summary>
        /// Uploads a single file as a multipart request on the dedicated file-transfer client.
        /// </summary>
        private async Task<bool> UploadFileSingleAsync(FileInfo fileInfo, string targetPath)
        {
            MultipartFormDataContent content = null;
            CancellationTokenSource transferCts = null;
            List<Stream> openedStreams = new List<Stream>();
            TimeSpan transferTimeout = TimeSpan.Zero;
            try
            {
                // The timeout is computed from the file size before the body is built. The token
                // source starts counting here, so all setup time comes out of the same budget.
                transferCts = CreateFileTransferCancellation(fileInfo.Length, out transferTimeout);
                content = new MultipartFormDataContent();
                if (!string.IsNullOrEmpty(targetPath))
                {
                    var targetPathContent = new StringContent(targetPath);
                    content.Add(targetPathContent, "TargetPath");
                }
                // Stream the file directly into the request body instead of loading the whole file
                // into a byte[] (which creates a huge Large-Object-Heap array and triggers OOM for
                // packages ~hundreds of MB). The remote service may externally-handle into
                // BlobStorage, so memory must stay bounded by the stream buffer size.
                FileStream fileStream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read, 1048576 /* 1 MB */, FileOptions.Asynchronous | FileOptions.SequentialScan);
                openedStreams.Add(fileStream);
                StreamContent fileContent = new StreamContent(fileStream, 1048576); // 1 MB copy buffer
                // Declaring each part's length lets the multipart body's total length be computed,
                // so the request can be sent with Content-Length rather than chunked transfer
                // encoding.
                fileContent.Headers.ContentLength = fileInfo.Length;
                content.Add(fileContent, "File", Path.GetFileName(fileInfo.FullName));
                // This client has an infinite HttpClient timeout. Only transferCts bounds the
                // request, which lets large uploads outlast the shared client's short timeout.
                HttpResponseMessage response = await GetFileTransferHttpClient().PostAsync($"{_defaultApiBase}/FileTransfer/upload", content, transferCts.Token);
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully uploaded file '{fileInfo.FullName}' to '{targetPath ?? "default location"}'. Response: {result}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError($"{BaseInfo} Failed to upload file '{fileInfo.FullName}' to '{targetPath ?? "default location"}'. {ErrorMessage(response.StatusCode, error)}");
                }
            }
            catch (TaskCanceledException tce)
            {
                // TaskCanceledException covers both the token source expiring and a cancelled
                // connection. The configured timeout is logged with the size so slow relays can be
                // told apart from hangs.
                ServerLog.LogError($"{BaseInfo} UploadFileAsync timed out/canceled after {transferTimeout.TotalSeconds:0}s. File='{fileInfo.FullName}', Size={fileInfo.Length} bytes, TargetPath='{targetPath ?? ""}'.");
                ServerLog.LogException(tce, true, BaseInfo ?? "");
            }
            finally
            {
                // Disposing the multipart content also disposes its parts and their streams. The
                // explicit loop covers a stream that was opened but never added to a part.
                // Disposing a FileStream twice has no further effect.
                content?.Dispose();
                transferCts?.Dispose();
                foreach (Stream stream in openedStreams)
                {
                    // Errors while disposing are swallowed so one failing stream does not stop the
                    // rest from being released.
                    try { stream?.Dispose(); } catch { }
                }
            }
            return false;
        }

        /// <summary>
        /// Unsupported is kept separate from Failed so the caller can tell "endpoints missing,
        /// resend as one request" apart from "agent rejected or transfer broke, give up".
        /// </summary>
        private enum ChunkedUploadAttempt
        {
            Succeeded,
            Failed,
            Unsupported
        }

        /// <summary>
        /// 404 and 405 are read as "this agent has no chunked endpoints". Any other error status is
        /// a real failure.
        /// </summary>
        private static bool IsChunkedUploadUnsupported(System.Net.HttpStatusCode statusCode)
        {
            return statusCode == System.Net.HttpStatusCode.NotFound || statusCode == System.Net.HttpStatusCode.MethodNotAllowed;
        }

        private void NoteChunkedUploadUnsupported(System.Net.HttpStatusCode statusCode)
        {
            // The early return keeps the debug line to once per instance after the first 404/405.
            if (_chunkedUploadSupported == false) return;
            _chunkedUploadSupported = false;
            ServerLog.LogDebug($"{BaseInfo} GaldaVioAgent returned {statusCode} for chunked upload. This connection will use the single-request upload.");
        }

        /// <summary>
        /// Uploads a (possibly very large) file to the agent via the resumable chunked-upload endpoints.
        /// Each chunk is well under the Cloud Connector proxy's per-request limit, bounding per-request memory.
        /// </summary>
        private async Task<ChunkedUploadAttempt> UploadFileChunkedAsync(FileInfo fileInfo, string targetPath)
        {
            string transferId = null;
            TimeSpan activeTimeout = TimeSpan.Zero;
            try
            {
                HttpClient http = GetFileTransferHttpClient();
                TimeSpan chunkTimeout = GetChunkRequestTimeout(CloudProxySafeUploadChunkBytes);
                ServerLog.LogDebug($"{BaseInfo} Uploading '{fileInfo.FullName}' in {CloudProxySafeUploadChunkBytes}-byte chunks " +
                    $"({fileInfo.Length} bytes, per-chunk timeout {chunkTimeout.TotalSeconds:0}s) to '{targetPath ?? "default location"}'.");

                // Begin
                string beginJson = JsonConvert.SerializeObject(new FileUploadBeginRequest
                {
                    TargetPath = targetPath,
                    FileName = fileInfo.Name,
                    TotalSize = fileInfo.Length
                });
                // The begin request carries only a small JSON body, so the size term is tiny and
                // the 120 s overhead dominates. For example, a 150-character body gives 150 × 4/3
                // = 200 bytes / 131072 ≈ 0.002 s + 120 s ≈ 120 s, and that beats a 30 s shared
                // timeout. If the shared timeout is infinite (-1 ms, which is not above zero),
                // AgentRpcTimeoutSeconds becomes the floor instead.
                activeTimeout = GetFileTransferTimeout(beginJson.Length, _httpClient.Timeout);
                using (var beginCts = new CancellationTokenSource(activeTimeout))
                using (var beginContent = new StringContent(beginJson, Encoding.UTF8, "application/json"))
                using (HttpResponseMessage beginResponse = await http.PostAsync($"{_defaultApiBase}/FileTransfer/upload-begin", beginContent, beginCts.Token))
                {
                    // The body is read before the status check so it is available both for the
                    // error log and for deserializing the transfer id.
                    string beginResult = await beginResponse.Content.ReadAsStringAsync();
                    if (!beginResponse.IsSuccessStatusCode)
                    {
                        // Only the begin call can report the endpoints as missing. A 404 on a
                        // later chunk or on complete is treated as an ordinary failure and
                        // aborted.
                        if (IsChunkedUploadUnsupported(beginResponse.StatusCode))
                        {
                            NoteChunkedUploadUnsupported(beginResponse.StatusCode);
                            // Unsupported lets UploadFileAsync retry the same file as one
                            // multipart request. Every other begin failure returns Failed and is
                            // not retried.
                            return ChunkedUploadAttempt.Unsupported;
                        }
                        ServerLog.LogError($"{BaseInfo} Failed to begin chunked upload for '{fileInfo.FullName}'. {ErrorMessage(beginResponse.StatusCode, beginResult)}");
                        return ChunkedUploadAttempt.Failed;
                    }
                    // Any successful begin marks the agent as chunk-capable for this instance. An
                    // agent that answered 404/405 on an earlier begin is never asked again,
                    // because UploadFileAsync stops taking the chunked path once this flag is
                    // false.
                    _chunkedUploadSupported = true;
                    // A body that is not JSON makes this throw. The general catch then logs it and
                    // returns Failed, not Unsupported, so no single-request fallback follows.
                    FileUploadBeginResponse beginInfo = JsonConvert.DeserializeObject<FileUploadBeginResponse>(beginResult);
                    transferId = beginInfo?.TransferId;
                    if (string.IsNullOrWhiteSpace(transferId))
                    {
                        ServerLog.LogError($"{BaseInfo} Chunked upload begin returned no transferId for '{fileInfo.FullName}'.");
                        return ChunkedUploadAttempt.Failed;
                    }
                }

                // Chunks
                byte[] buffer = new byte[CloudProxySafeUploadChunkBytes];
                long offset = 0;
                using (FileStream fileStream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read, 1048576 /* 1 MB */, FileOptions.Asynchronous | FileOptions.SequentialScan))
                {
                    int read;
                    // ReadAsync may return fewer bytes than asked for, so a chunk can be shorter
                    // than 16 MiB at any point, not only at the end. The offset advances by the
                    // bytes actually read, so the agent must place data by offset, not by chunk
                    // count. For example, a 40 MiB file read in full blocks goes up as offsets 0,
                    // 16777216 and 33554432, with lengths 16 MiB, 16 MiB and 8 MiB.
                    while ((read = await fileStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        // ByteArrayContent wraps the shared buffer without copying it. Reusing one
                        // 16 MiB buffer for every chunk therefore depends on each request
                        // finishing before the next ReadAsync overwrites the buffer. Running
                        // chunks in parallel would need a buffer per chunk.
                        using (var chunkContent = new ByteArrayContent(buffer, 0, read))
                        {
                            chunkContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                            chunkContent.Headers.ContentLength = read;
                            // The offset is the file position of this chunk's first byte, sent as
                            // decimal text. The transfer id is escaped because it is opaque text
                            // returned by the agent.
                            string chunkUri = $"{_defaultApiBase}/FileTransfer/upload-chunk?transferId={Uri.EscapeDataString(transferId)}&offset={offset}";
                            // Each chunk gets its own timeout from its actual length, clamped to
                            // between 10 minutes and 2 hours. For a full 16 MiB chunk: 16777216 ×
                            // 4/3 = 22369621 encoded bytes / 131072 ≈ 170.7 s + 120 s ≈ 290.7 s,
                            // which is raised to the 600 s minimum. A short final chunk also ends
                            // up at 600 s.
                            activeTimeout = GetChunkRequestTimeout(read);
                            using (var chunkCts = new CancellationTokenSource(activeTimeout))
                            using (HttpResponseMessage chunkResponse = await http.PostAsync(chunkUri, chunkContent, chunkCts.Token))
                            {
                                if (!chunkResponse.IsSuccessStatusCode)
                                {
                                    string error = await chunkResponse.Content.ReadAsStringAsync();
                                    ServerLog.LogError($"{BaseInfo} Failed chunked upload at offset {offset} for '{fileInfo.FullName}'. {ErrorMessage(chunkResponse.StatusCode, error)}");
                                    // The abort releases the agent's partial state for this
                                    // transfer. It runs with CancellationToken.None on the
                                    // file-transfer client, whose HttpClient timeout is infinite.
                                    await AbortChunkedUploadAsync(http, transferId, CancellationToken.None).ConfigureAwait(false);
                                    return ChunkedUploadAttempt.Failed;
                                }
                            }
                        }
                        // The offset moves forward only after the agent has accepted the chunk. On
                        // a failure the logged offset is therefore the first byte the agent did
                        // not confirm.
                        offset += read;
                    }
                }

                // Complete
                string completeJson = JsonConvert.SerializeObject(new FileUploadCompleteRequest { TransferId = transferId });
                activeTimeout = GetFileTransferTimeout(completeJson.Length, _httpClient.Timeout);
                using (var completeCts = new CancellationTokenSource(activeTimeout))
                using (var completeContent = new StringContent(completeJson, Encoding.UTF8, "application/json"))
                using (HttpResponseMessage completeResponse = await http.PostAsync($"{_defaultApiBase}/FileTransfer/upload-complete", completeContent, completeCts.Token))
                {
                    string completeResult = await completeResponse.Content.ReadAsStringAsync();
                    if (!completeResponse.IsSuccessStatusCode)
                    {
                        ServerLog.LogError($"{BaseInfo} Failed to complete chunked upload for '{fileInfo.FullName}'. {ErrorMessage(completeResponse.StatusCode, completeResult)}");
                        // A failed complete still aborts, so the agent does not keep a partially
                        // assembled file registered under this transfer id.
                        await AbortChunkedUploadAsync(http, transferId, CancellationToken.None).ConfigureAwait(false);
                        return ChunkedUploadAttempt.Failed;
                    }
                    ServerLog.LogDebug($"{BaseInfo} Successfully uploaded file '{fileInfo.FullName}' to '{targetPath ?? "default location"}' via chunked transfer. Response: {completeResult}");
                    // Clearing the id here means an exception thrown while the using blocks unwind
                    // does not send an abort for a transfer the agent has already completed.
                    transferId = null; // completed; nothing to abort
                    return ChunkedUploadAttempt.Succeeded;
                }
            }
            catch (TaskCanceledException tce)
            {
                ServerLog.LogError($"{BaseInfo} UploadFileAsync timed out/canceled after {activeTimeout.TotalSeconds:0}s. File='{fileInfo.FullName}', Size={fileInfo.Length} bytes, TargetPath='{targetPath ?? ""}'.");
                ServerLog.LogException(tce, true, BaseInfo ?? "");
                // An abort is sent only if begin already returned an id. Exceptions raised before
                // that point leave nothing on the agent to clean up.
                if (!string.IsNullOrWhiteSpace(transferId))
                {
                    // The local http variable is out of scope in this handler, so the shared
                    // transfer client is fetched again. Calling it also re-copies the current
                    // Authorization header.
                    await AbortChunkedUploadAsync(GetFileTransferHttpClient(), transferId, CancellationToken.None).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo ?? "");
                if (!string.IsNullOrWhiteSpace(transferId))
                {
                    // This matches the timeout handler: any other exception after begin also
                    // aborts the transfer, and the method then falls through to Failed.
                    await AbortChunkedUploadAsync(GetFileTransferHttpClient(), transferId, CancellationToken.None).ConfigureAwait(false);
                }
            }
            return ChunkedUploadAttempt.Failed;
        }

        /// <summary>
        /// This is best effort. Both a non-success status and a thrown exception are logged only at
        /// debug level and never re-thrown, so the caller's original failure result stands.
        /// </summary>
        private async Task AbortChunkedUploadAsync(HttpClient http, string transferId, CancellationToken token)
        {
            if (http == null || string.IsNullOrWhiteSpace(transferId)) return;
            try
            {
                // The abort reuses the complete-request shape because the agent only needs the
                // transfer id.
                string json = JsonConvert.SerializeObject(new FileUploadCompleteRequest { TransferId = transferId });
                using (var content = new StringContent(json, Encoding.UTF8, "application/json"))
                using (HttpResponseMessage response = await http.PostAsync($"{_defaultApiBase}/FileTransfer/upload-abort", content, token))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        string error = await response.Content.ReadAsStringAsync();
                        ServerLog.LogDebug($"{BaseInfo} Chunked upload abort for '{transferId}' returned {response.StatusCode}: {error}");
                    }
                }
            }
            catch (Exception e)
            {
                ServerLog.LogDebug($"{BaseInfo} Chunked upload abort for '{transferId}' failed: {e.Message}");
            }
        }

        /// <summary>
        /// Uploads a directory to the Brimelio Agent.
        /// </summary>
        /// <param name="directoryPath">Path to the directory to upload.</param>
        /// <param name="targetPath">Target path where the directory will be saved on the agent.</param>
        /// <returns>True if upload was successful; otherwise, false.</returns>
        public async Task<bool> UploadDirectoryAsync(string directoryPath, string targetPath = null)
        {
            MultipartFormDataContent content = null;
            CancellationTokenSource transferCts = null;
            List<Stream> openedStreams = new List<Stream>();
            TimeSpan transferTimeout = TimeSpan.Zero;
            long totalBytes = 0;
            try
            {
                // Determine estimated total request size so slow proxies (e.g. Cloud Connector)
                // get a sufficient timeout, and to decide between one multipart request and
                // per-file uploads.
                string[] allFiles = Directory.GetFiles(directoryPath, "*", SearchOption.AllDirectories);
                // The total is only an estimate for choosing the upload path and sizing the
                // timeout. A file whose size cannot be read counts as zero here.
                foreach (var fp in allFiles)
                {
                    try { totalBytes += new FileInfo(fp).Length; } catch { }
                }

                // If the directory content would exceed the per-request budget, upload each file
                // as its own request to stay under the Cloud Connector proxy's 128 MiB chunked-vs-content-length
                // limit (requests that exceed it are received as Transfer-Encoding: chunked, which the cloud
                // connector rejects with "unexpected end of data").
                if (totalBytes > CloudProxySafeUploadChunkBytes)
                {
                    // Above 16 MiB in total, the directory goes file by file. For example, ten 2
                    // MiB files (20 MiB) take this path even though each file on its own is small.
                    ServerLog.LogDebug($"{BaseInfo} Uploading directory '{directoryPath}' as {allFiles.Length} separate file(s) " +
                        $"({totalBytes} bytes) to stay under Cloud Connector proxy limits.");
                    foreach (string filePath in allFiles)
                    {
                        // The file's folder relative to the source root, with backslashes, becomes
                        // the target subfolder. For example, root C:\src and file C:\src\a\b\x.dll
                        // give "a\b".
                        string relativeDir = Path.GetDirectoryName(GetRelativePath(directoryPath, filePath)
                            .Replace(Path.DirectorySeparatorChar, '\\').Replace(Path.AltDirectorySeparatorChar, '\\'));
                        if (relativeDir != null) relativeDir = relativeDir.Replace('/', '\\');
                        string fileTargetPath;
                        // A file directly in the root has an empty relative folder and goes to
                        // targetPath as given. When targetPath is null the agent chooses its
                        // default location.
                        if (string.IsNullOrEmpty(relativeDir))
                        {
                            fileTargetPath = targetPath;
                        }
                        else if (string.IsNullOrEmpty(targetPath))
                        {
                            // Without a targetPath, the relative folder alone is sent, so the
                            // agent resolves it against its own default location.
                            fileTargetPath = relativeDir;
                        }
                        else
                        {
                            // For example, a targetPath of D:\pkg and relative folder a\b give
                            // D:\pkg\a\b.
                            fileTargetPath = Path.Combine(targetPath, relativeDir);
                        }
                        
                        // Each file goes through UploadFileAsync, so any single file over 16 MiB
                        // is itself split into chunks when the agent supports it.
                        if (!await UploadFileAsync(filePath, fileTargetPath).ConfigureAwait(false))
                        {
                            ServerLog.LogError($"{BaseInfo} Failed to upload directory file '{filePath}' to '{fileTargetPath}'.");
                            // The upload stops at the first failing file. Files already sent stay
                            // on the agent; nothing is rolled back.
                            return false;
                        }
                    }
                    ServerLog.LogDebug($"{BaseInfo} Successfully uploaded directory '{directoryPath}' to '{targetPath ?? "default location"}' via per-file transfers.");
                    return true;
                }

                // This path is reached only when the estimated total is at most 16 MiB. An empty
                // directory sends a request with no file parts.
                transferCts = CreateFileTransferCancellation(totalBytes, out transferTimeout);
                content = new MultipartFormDataContent();
                if (!string.IsNullOrEmpty(targetPath))
                {
                    var targetPathContent = new StringContent(targetPath);
                    // This single-request endpoint receives the target path under the form field
                    // name "targetPath".
                    content.Add(targetPathContent, "targetPath");
                }
                // Stream each file directly into the multipart body instead of loading every file
                // into a byte[] (memory OOM for large directories). Filenames preserve the
                // directory structure relative to the source root.
                foreach (string filePath in allFiles)
                {
                    // Every file is opened before the request is sent, and all handles stay open
                    // until the finally block.
                    FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, 1048576 /* 1 MB */, FileOptions.Asynchronous | FileOptions.SequentialScan);
                    openedStreams.Add(fileStream);
                    // Part file names carry the relative path with forward slashes so the agent
                    // can rebuild the tree. For example, a\b\x.dll becomes "a/b/x.dll".
                    string relativePath = GetRelativePath(directoryPath, filePath).Replace(Path.DirectorySeparatorChar, '/').Replace(Path.AltDirectorySeparatorChar, '/');
                    StreamContent streamContent = new StreamContent(fileStream, 1048576);
                    // If the size cannot be read, the part has no declared length, so the total
                    // body length can no longer be computed up front.
                    try { streamContent.Headers.ContentLength = new FileInfo(filePath).Length; } catch { }
                    content.Add(streamContent, "Files", relativePath);
                }
                // This uses the file-transfer client and a timeout sized from the estimated total.
                HttpResponseMessage response = await GetFileTransferHttpClient().PostAsync($"{_defaultApiBase}/FileTransfer/upload-directory", content, transferCts.Token);
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    ServerLog.LogDebug($"{BaseInfo} Successfully uploaded directory '{directoryPath}' to '{targetPath ?? "default location"}'. Response: {result}");
                    return true;
                }
                else
                {
                    string error = await response.Content.ReadAsStringAsync();
                    ServerLog.LogError($"{BaseInfo} Failed to upload directory '{directoryPath}' to '{targetPath ?? "default location"}'. {ErrorMessage(response.StatusCode, error)}");
                }
            }
            catch (TaskCanceledException tce)
            {
                // totalBytes is declared outside the try so the size estimate is still available
                // for this log line.
                ServerLog.LogError($"{BaseInfo} UploadDirectoryAsync timed out/canceled after {transferTimeout.TotalSeconds:0}s. Directory='{directoryPath}', Size={totalBytes} bytes, TargetPath='{targetPath ?? ""}'.");
                ServerLog.LogException(tce, true, BaseInfo ?? "");
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, BaseInfo + $" Error uploading directory '{directoryPath}'.");
            }
            finally
            {
                content?.Dispose();
                transferCts?.Dispose();
                foreach (Stream stream in openedStreams)
                {
                    try { stream?.Dispose(); } catch { }
                }
            }
            return false;
        }

        /// <summary>
        /// Downloads a file from the Brimelio Agent.
        /// </summary>
        /// <param name="filePath">Path to the file on the agent to download.</param>
        /// <param name="localFilePath">Local path where the file should be saved.</param>
        /// <returns>True if download was successful; otherwise, false.</returns>
        public async Task<bool> DownloadFileAsync(string filePath, string localFilePath)
        {
            // Unlike the upload methods, the download methods catch nothing. Network errors and
            // non-success statuses (through EnsureSuccessStatusCode) reach the caller as
            // exceptions, and the method never returns false.
            var response = await _httpClient.GetAsync($"{_defaultApiBase}/FileTransfer/download?filePath={Uri.EscapeDataString(filePath)}");
            // The status is checked before the local file is created, so a failed request leaves
            // no empty file behind.
            response.EnsureSuccessStatusCode();

            // File.Create overwrites an existing local file without warning.
            using (var fileStream = System.IO.File.Create(localFilePath))
            {
                // GetAsync with default options reads the whole body before returning. The shared
                // client's timeout therefore covers the entire download, and this copy runs from
                // memory.
                await response.Content.CopyToAsync(fileStream);
            }
            return true;
        }

        /// <summary>
        /// Downloads a directory from the Brimelio Agent.
        /// </summary>
        /// <param name="directoryPath">Path to the directory on the agent to download.</param>
        /// <param name="localFilePath">Local path where the zip file should be saved.</param>
        /// <returns>True if download was successful; otherwise, false.</returns>
        public async Task<bool> DownloadDirectoryAsync(string directoryPath, string localFilePath)
        {
            // The result is a single file at localFilePath (a zip according to the XML docs).
            // Error handling and overwrite behaviour match DownloadFileAsync.
            var response = await _httpClient.GetAsync($"{_defaultApiBase}/FileTransfer/download-directory?directroyPath={Uri.EscapeDataString(directoryPath)}");
            response.EnsureSuccessStatusCode();

            using (var fileStream = System.IO.File.Create(localFilePath))
            {
                await response.Content.CopyToAsync(fileStream);
            }
            return true;
        }

        /// <summary>
        /// Deletes a file or directory on the Brimelio Agent.
        /// </summary>
        /// <param name="filePath">Path to the file or directory to delete.</param>
        /// <returns>True if deletion was successful; otherwise, false.</returns>
        public async Task<bool> DeleteFileAsync(string filePath)
        {
            // Exceptions from the request are not caught here and reach the caller. Only status
            // codes are turned into false.
            HttpResponseMessage response = await _httpClient.DeleteAsync($"{_defaultApiBase}/FileTransfer/delete?filePath={Uri.EscapeDataString(filePath)}");
            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                // NotFound is logged without reading the body. Every other failure logs the
                // agent's error text.
                ServerLog.LogError($"Failed to delete '{filePath}'. File/directory not found.");
            }
            else
            {
                var error = await response.Content.ReadAsStringAsync();
                ServerLog.LogError($"Failed to delete file/directory '{filePath}': {error}");
            }
            return false;
        }

        /// <summary>
        /// Lists the contents of a directory on the Brimelio Agent.
        /// </summary>
        /// <param name="directory">The directory to list (default: temp directory).</param>
        /// <returns>Directory listing object with files and subdirectories.</returns>
        public async Task<DirectoryListing> ListDirectoryContentsAsync(string directory = "")
        {
            // An empty directory is sent as an empty query value, and the agent decides which
            // folder that means. Failures throw instead of returning null.
            var response = await _httpClient.GetAsync($"{_defaultApiBase}/FileTransfer/dir-list?directory={Uri.EscapeDataString(directory)}");
            response.EnsureSuccessStatusCode();

            var result = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<DirectoryListing>(result);
        }
        #endregion

        /// <summary>
        /// Disposes of the resources used by the client.
        /// </summary>
        public void Dispose()
        {
            // After disposal, both clients are unusable for any further call on this instance.
            _httpClient?.Dispose();
            lock (_fileTransferHttpClientLock)
            {
                // The field is cleared under the same lock as its lazy creation, so a concurrent
                // GetFileTransferHttpClient cannot pick up a client that is being disposed.
                if (_fileTransferHttpClient != null)
                {
                    _fileTransferHttpClient.Dispose();
                    _fileTransferHttpClient = null;
                }
            }
        }
        /// <summary>
        /// .NET Framework 4.7.2 has no Path.GetRelativePath, so the relative path is worked out
        /// through file URIs. Both arguments must be absolute paths, because new Uri throws
        /// UriFormatException on a relative one.
        /// </summary>
        private static string GetRelativePath(string basePath, string path)
        {
            // An empty string is rejected with ArgumentNullException, the same as null.
            if (string.IsNullOrEmpty(basePath))
                throw new ArgumentNullException(nameof(basePath));
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            // The trailing separator makes MakeRelativeUri treat the base as a folder. For
            // example, base C:\src and file C:\src\a.txt give "src/a.txt" without it and "a.txt"
            // with it.
            Uri baseUri = new Uri(AppendDirectorySeparatorChar(basePath));
            Uri fullPathUri = new Uri(path);

            // If the base path and target path are not on the same root, return the full path
            if (baseUri.Scheme != fullPathUri.Scheme)
                return path;

            // MakeRelativeUri escapes characters such as spaces (%20), so the result is unescaped
            // back to literal file-name text.
            string relativePath = Uri.UnescapeDataString(baseUri.MakeRelativeUri(fullPathUri).ToString());

            // Adjust for file system paths
            if (string.Equals(fullPathUri.Scheme, Uri.UriSchemeFile, StringComparison.OrdinalIgnoreCase))
            {
                // Relative URIs use '/'. For file paths they are turned back into the platform
                // separator before being returned.
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }

            return relativePath;
        }

        /// <summary>
        /// Ensures the given path ends with a directory separator character, adding one if necessary.
        /// </summary>
        /// <param name="path">The path to check and modify if needed.</param>
        /// <returns>The path with a directory separator character at the end.</returns>
        private static string AppendDirectorySeparatorChar(string path)
        {
            // Check if the path already ends with a directory separator character
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                // Only the primary separator is checked, so a base ending in '/' gets a '\'
                // appended as well.
                return path + Path.DirectorySeparatorChar;
            }
            return path;
        }
    }
}
