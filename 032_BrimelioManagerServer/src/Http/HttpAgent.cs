/*
 * Provides the HTTP(S) client used to reach remote hosts given as "address:port" strings: it
 * builds plain and cgi-bin URIs, runs CGI scripts either synchronously or on background tasks,
 * reads their response bodies, and downloads and uploads files. A host string is parsed into an
 * IPEndPoint, turned into a Uri by BuildUri or BuildCgiUri, and then sent either through
 * GetWebResponse (raw HttpWebRequest) or through an HttpAgentWebClient. The static constructor
 * changes ServicePointManager settings for every later request in the app domain and caches the
 * proxy-bypass flag that the request-building methods read. HTTPS calls invoke
 * MgrSettings.SetTlsProtocol before sending. Most failures are logged through ServerLog and
 * reported as false; each method's comment notes where exceptions still escape.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.TC;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;


namespace Brimelio.Manager.Server.Http
{
  public class HttpAgent
  {
    /// <summary>
    /// Path prefix and script extension that BuildCgiUri adds when a caller's path lacks them, so
    /// callers can pass a bare script name such as "status".
    /// </summary>
    public const string CGI_BIN = "cgi-bin";
    public const string CGI_EXT = ".cgi";

    /// <summary>
    /// When true, each HttpWebRequest built here gets Proxy = null and connects directly to the
    /// host. Requests made through HttpAgentWebClient do not consult this flag in this class.
    /// </summary>
    public static readonly bool _bypassProxy;


    /// <summary>
    /// Runs once, before the first use of any member. The ServicePointManager values it sets are
    /// static, so they also affect HTTP requests made elsewhere in the process.
    /// </summary>
    static HttpAgent()
    {
      _bypassProxy = true;
      ServicePointManager.ServerCertificateValidationCallback +=
        (sender, certificate, chain, sslPolicyErrors) =>
        {
          return true;
        };
      // With this off, request bodies (such as PutFile's PUT) are sent right away instead of first
      // waiting for a "100 Continue" reply from the server.
      ServicePointManager.Expect100Continue = false;
      // The setting is read only once, here, so a later change to MgrSettings.Instance.BypassProxy
      // is not seen by this class.
      _bypassProxy = MgrSettings.Instance.BypassProxy;
    }


    /// <summary>
    /// String-host overload that returns null for a null, empty or whitespace host. Otherwise it
    /// parses the host and delegates, so a parse result of null also yields null from the overload
    /// below.
    /// </summary>
    public static Uri BuildUri(bool useHttps, String host, String path, params String[] query)
    {
      if (String.IsNullOrWhiteSpace(host))
        return null;

      return BuildUri(useHttps, IPAddressExtensions.ParseIPEndPoint(host), path, query);
    }

    public static Uri BuildUri(bool useHttps, IPEndPoint host, String path, params String[] query)
    {
      if (host == null)
        return null;

      // set up uri
      var uriBuilder = new UriBuilder(useHttps ? Uri.UriSchemeHttps : Uri.UriSchemeHttp, host.Address.ToString());

      // Runs as a side effect of building an HTTPS URI, so the TLS setup is in place even for
      // callers that never call SetTlsProtocol themselves.
      if (useHttps)
        MgrSettings.SetTlsProtocol();

      // set optional port
      if (host.Port > 0)
        uriBuilder.Port = host.Port;

      // set optional path
      if (!path.IsEmpty())
      {
        // Only the text between the first and second '?' is treated as a query. For "a?b?c" the
        // path becomes "a" and the query becomes "b"; "c" is dropped.
        String[] segments = path.Split('?');
        path = segments[0];
        if (segments.Length > 1 && !String.IsNullOrWhiteSpace(segments[1]))
        {
          // Splitting on '&' always returns at least one element, so a non-blank query part always
          // replaces query with the merged list.
          var queries = segments[1].Split('&');
          if (queries != null && queries.Length > 0)
          {
            var queryList = new System.Collections.Generic.List<String>(queries);
            if (query != null && query.Length > 0)
              queryList.AddRange(query);
            query = queryList.ToArray();
          }
        }
        // Leading and trailing slashes are trimmed; UriBuilder supplies the single slash that
        // separates the path from the authority.
        uriBuilder.Path = path.Trim('/');
      }

      // set optional query
      if (query != null && query.Length > 0)
        uriBuilder.Query = query.StringJoin("&");

      return uriBuilder.Uri;
    }

    public static Uri BuildCgiUri(bool useHttps, String host, String path, params String[] query)
    {
      if (String.IsNullOrWhiteSpace(host))
        return null;

      return BuildCgiUri(useHttps, IPAddressExtensions.ParseIPEndPoint(host), path, query);
    }

    /// <summary>
    /// Works like BuildUri, but forces the path into cgi-bin form. Example: "status" becomes
    /// "cgi-bin/status.cgi", "/tools/run.cgi?x=1" becomes "cgi-bin/tools/run.cgi" with query "x=1",
    /// and "cgi-bin/info.cgi" is kept as it is.
    /// </summary>
    public static Uri BuildCgiUri(bool useHttps, IPEndPoint host, String path, params String[] query)
    {
      if (host == null)
        return null;

      // set up uri
      var uriBuilder = new UriBuilder(useHttps ? Uri.UriSchemeHttps : Uri.UriSchemeHttp, host.Address.ToString());

      if (useHttps)
        MgrSettings.SetTlsProtocol();

      // set optional port
      if (host.Port > 0)
        uriBuilder.Port = host.Port;

      // Only used to decide whether the ".cgi" suffix is appended. With an empty path nothing is
      // added, and the URI points at the server root.
      Boolean requiresCgi = true;

      // set optional path
      if (!path.IsEmpty())
      {
        // split off a query appended to the path
        var segments = path.Split('?');
        path = segments[0];
        if (segments.Length > 1 && !String.IsNullOrWhiteSpace(segments[1]))
        {
          var queries = segments[1].Split('&');
          if (queries != null && queries.Length > 0)
          {
            var queryList = new System.Collections.Generic.List<String>(queries);
            if (query != null && query.Length > 0)
              queryList.AddRange(query);
            query = queryList.ToArray();
          }
        }

        // build CGI path
        path = path.Trim('/');

        // The extension check ignores case, so "Run.CGI" is not given a second suffix.
        requiresCgi = !path.EndsWith(CGI_EXT, StringComparison.OrdinalIgnoreCase);
        if (requiresCgi)
          path += CGI_EXT;
        // The prefix test ignores case and has no trailing slash, so any path that begins with the
        // letters "cgi-bin" is used unchanged.
        if (!path.StartsWith(CGI_BIN, StringComparison.OrdinalIgnoreCase))
          uriBuilder.Path = CGI_BIN+@"/"+path;
        else
          uriBuilder.Path = path;
      }

      // set optional query
      if (query != null && query.Length > 0)
        uriBuilder.Query = query.StringJoin("&");

      return uriBuilder.Uri;
    }


    /// <summary>
    /// Returns true only when the host answers a ping and a GET to its root returns 200. Timeout is
    /// in milliseconds, and zero keeps HttpWebRequest's default. A WebException gives false; any
    /// other exception reaches the caller.
    /// </summary>
    public static Boolean IsAlive(String host, Int32 timeout, Boolean https)
    {
      try
      {
        // The ping runs first, so an unreachable host fails quickly without waiting for the HTTP
        // timeout.
        if (!MgrDiscovery.PingAddress(host))
          return false;
        var sReq = (HttpWebRequest)WebRequest.Create(String.Format("http{0}://{1}", https ? "s":"", host));
        if (_bypassProxy)
          sReq.Proxy = null;
        if (timeout > 0)
          sReq.Timeout = timeout;
        // HttpWebRequest throws a WebException for error statuses such as 404 or 500, which lands
        // in the catch below and results in false.
        using (var wResponse = (HttpWebResponse)sReq.GetResponse())
        {
          return wResponse != null && wResponse.StatusCode == HttpStatusCode.OK;
        }
      }
      catch (WebException)
      {
        // no network connection
      }
      return false;
    }

    /// <summary>
    /// Plain-HTTP form of IsAlive.
    /// </summary>
    public static Boolean IsAlive(String host, Int32 timeout)
    {
      return IsAlive(host, timeout, false);
    }

    /// <summary>
    /// Logs the URL, then queues the request on the thread pool and returns true right away.
    /// Success or failure of the request itself is not reported to the caller, because errors
    /// thrown inside the task are not observed here.
    /// </summary>
    public static Boolean SendWebRequest(Uri uri, Int32 timeout = 0)
    {
      ServerLog.LogDebug("URL: {0}", uri);
      try
      {
        Task.Run(() =>
        {
          var sReq = (HttpWebRequest)WebRequest.Create(uri);
          if (_bypassProxy)
            sReq.Proxy = null;
          if (timeout > 0)
            sReq.Timeout = timeout;
          // The response is disposed at once without reading its body; only sending the request
          // matters here.
          using (sReq.GetResponse())
          {
          }
        });
        return true;
      }
      catch
      {
      }
      return false;
    }

    /// <summary>
    /// Returns the response for the caller to dispose. For an HTTP error status, the error response
    /// is returned instead of thrown, so callers can check StatusCode. A WebException without a
    /// response (DNS failure, refused connection, timeout) is logged and rethrown. Timeout is in
    /// milliseconds, and zero keeps the default.
    /// </summary>
    public static HttpWebResponse GetWebResponse(Uri uri, Int32 timeout = 0)
    {
      HttpWebResponse wResponse = null;
      ServerLog.LogDebug("URL: {0}", uri);
      try
      {
        var sReq = (HttpWebRequest)WebRequest.Create(uri);
        if (_bypassProxy)
          sReq.Proxy = null;
        if (timeout > 0)
          sReq.Timeout = timeout;
        wResponse = (HttpWebResponse)sReq.GetResponse();
      }
      catch (WebException wex)
      {
        if (wex.Response != null)
        {
          ServerLog.LogDebug(Level.Warning, "URL: {0} (Error: {1})", uri, wex.Message);
          // The response carried by the exception is handed back as a normal result; callers treat
          // any status other than OK as a failure.
          wResponse = (HttpWebResponse) wex.Response;
        }
        else
        {
          ServerLog.LogDebug(Level.Warning, "URL: {0} (Error: {1})", uri, wex.Message);
          // No response means there is no status to return, so the caller has to handle the
          // exception.
          throw wex;
        }
      }
      return wResponse;
    }

    /// <summary>
    ///   Gets the Http response body assuming the response is a single liner string
    /// </summary>
    /// <param name="host">As {IPADDRESS|HOSTNAME}:PORT</param>
    /// <param name="path">As a real path (otherwise appended to formatted host Uri as provided)</param>
    /// <param name="responseString"></param>
    /// <param name="query"></param>
    /// <returns></returns>
    public static Boolean GetWebResponseString(bool useHttps, String host, String path, out String responseString, params String[] query)
    {
      // Starts out empty so the out value is defined on every early return. An invalid host is
      // logged and gives false without any request being sent.
      responseString = "";

      IPEndPoint iep = IPAddressExtensions.ParseIPEndPoint(host);
      if (iep == null)
      {
        ServerLog.LogError("URL Host '{0}' is invalid.", host);
        return false;
      }

      // generate CGI URI
      Uri uri = BuildCgiUri(useHttps, iep, path, query);

      // Repeats the TLS setup that BuildCgiUri already did for HTTPS.
      if (useHttps)
        MgrSettings.SetTlsProtocol();

      try
      {
        // use raw webrequest/webresponse to capture full response
        using (HttpWebResponse wResponse = GetWebResponse(uri))
        {
          // An error status that GetWebResponse handed back skips the body and ends in false.
          if (wResponse != null && wResponse.StatusCode == HttpStatusCode.OK)
          {
            using (var sr = new StreamReader(wResponse.GetResponseStream()))
            {
              // Only the first line of the body is kept. An empty body makes ReadLine return null,
              // which becomes "".
              responseString = (sr.ReadLine() ?? "").Trim();
              return true;
            }
          }
        }
      }
      catch (WebException wex)
      {
        // If the exception carries a response, its first line is captured as a best-effort error
        // text and the method returns false. Without a response, the exception is logged and
        // rethrown.
        if (wex.Response != null)
        {
          ServerLog.LogWarning("URL: {0} (Error: {1})", uri, wex.Message);
          try
          {
            using (var sr = new StreamReader(wex.Response.GetResponseStream()))
            {
              responseString = sr.ReadLine().Trim();
            }
          }
          catch
          {
          }
        }
        else
        {
          ServerLog.LogError("URL: {0} (Error: {1})", uri, wex.Message);
          throw wex;
        }
      }
      catch (Exception ex)
      {
        ServerLog.LogError("URL: {0} (Error: {1})", uri, ex.Message);
        throw ex;
      }
      return false;
    }

    /// <summary>
    /// Starts the CGI request on a background task and returns true as soon as the task is queued,
    /// whatever the outcome. Only an invalid host gives false. Errors that happen later are only
    /// logged.
    /// </summary>
    public static Boolean ExecBgCgi(bool useHttps, String host, String path, params String[] query)
    {
      IPEndPoint iep = IPAddressExtensions.ParseIPEndPoint(host);
      if (iep == null)
      {
        ServerLog.LogError("URL Host '{0}' is invalid.", host);
        return false;
      }

      // generate CGI URI
      Uri uri = BuildCgiUri(useHttps, iep, path, query);

      if (useHttps)
        MgrSettings.SetTlsProtocol();

      // use raw webrequest/webresponse to capture full response
      Task.Factory.StartNew(() =>
      {
        try
        {
          // GetWebResponse is called without a timeout, so HttpWebRequest's default applies.
          using (HttpWebResponse wResponse = GetWebResponse(uri))
          {
            if (wResponse != null && wResponse.StatusCode == HttpStatusCode.OK)
            {
              using (var sr = new StreamReader(wResponse.GetResponseStream()))
              {
                // The body is read to the end and discarded, so the script's full output has been
                // received before the response is disposed.
                sr.ReadToEnd();
              }
            }
          }
        }
        catch (WebException wex)
        {
          ServerLog.LogError("URL: {0} (Error: {1})", uri, wex.Message);
        }
        catch (Exception ex)
        {
          ServerLog.LogError("URL: {0} (Error: {1})", uri, ex.Message);
        }
      });

      return true;
    }

    /// <summary>
    /// Background variant with a timeout in milliseconds. On success the body is written to the
    /// debug log. When errorOnTimeout is false, a timeout is logged as a warning instead of an
    /// error. The return value still reports only whether the host could be parsed.
    /// </summary>
    public static Boolean ExecBgCgi(bool useHttps, String host, Int32 timeout, Boolean errorOnTimeout, String path, params String[] query)
    {
      IPEndPoint iep = IPAddressExtensions.ParseIPEndPoint(host);
      if (iep == null)
      {
        ServerLog.LogError("URL Host '{0}' is invalid.", host);
        return false;
      }

      // generate CGI URI
      Uri uri = BuildCgiUri(useHttps, iep, path, query);

      if (useHttps)
        MgrSettings.SetTlsProtocol();

      // use raw webrequest/webresponse to capture full response
      Task.Factory.StartNew(() =>
      {
        try
        {
          using (HttpWebResponse wResponse = GetWebResponse(uri, timeout))
          {
            if (wResponse != null && wResponse.StatusCode == HttpStatusCode.OK)
            {
              using (var sr = new StreamReader(wResponse.GetResponseStream()))
              {
                ServerLog.LogDebug(sr.ReadToEnd());
              }
            }
          }


        }
        catch (WebException wex)
        {
          // A timeout surfaces here because GetWebResponse rethrows WebExceptions that carry no
          // response.
          if (wex.Status == WebExceptionStatus.Timeout && !errorOnTimeout)
            ServerLog.LogWarning("URL: {0} (Error: {1})", uri, wex.Message);
          else
            ServerLog.LogError("URL: {0} (Error: {1})", uri, wex.Message);
        }
        catch (Exception ex)
        {
          ServerLog.LogError("URL: {0} (Error: {1})", uri, ex.Message);
        }
      });

      return true;
    }

    /// <summary>
    /// Runs the CGI script synchronously and returns true only for a 200 response. Error statuses,
    /// exceptions and an invalid host are logged and give false, so nothing propagates to the
    /// caller.
    /// </summary>
    public static Boolean ExecCgi(bool useHttps, String host, String path, params String[] query)
    {
      IPEndPoint iep = IPAddressExtensions.ParseIPEndPoint(host);
      if (iep == null)
      {
        ServerLog.LogError("URL Host '{0}' is invalid.", host);
        return false;
      }

      // generate CGI URI
      Uri uri = BuildCgiUri(useHttps, iep, path, query);

      if (useHttps)
        MgrSettings.SetTlsProtocol();

      // use raw webrequest/webresponse to capture full response
      try
      {
        // The response is disposed without reading its body; only the status code counts.
        using (HttpWebResponse wResponse = GetWebResponse(uri))
        {
          return wResponse != null && wResponse.StatusCode == HttpStatusCode.OK;
        }
      }
      catch (WebException wex)
      {
        ServerLog.LogError("URL: {0} (Error: {1})", uri, wex.Message);
      }
      catch (Exception ex)
      {
        ServerLog.LogError("URL: {0} (Error: {1})", uri, ex.Message);
      }
      return false;
    }

    /// <summary>
    /// Synchronous variant with a timeout in milliseconds. When errorOnTimeout is false, a timeout
    /// counts as success: the script is taken to have started even though no reply arrived in time.
    /// </summary>
    public static Boolean ExecCgi(bool useHttps, String host, Int32 timeout, Boolean errorOnTimeout, String path, params String[] query)
    {
      IPEndPoint iep = IPAddressExtensions.ParseIPEndPoint(host);
      if (iep == null)
      {
        ServerLog.LogError("URL Host '{0}' is invalid.", host);
        return false;
      }

      // generate CGI URI
      Uri uri = BuildCgiUri(useHttps, iep, path, query);

      // use raw webrequest/webresponse to capture full response
      try
      {
        using (HttpWebResponse wResponse = GetWebResponse(uri, timeout))
        {
          return wResponse != null && wResponse.StatusCode == HttpStatusCode.OK;
        }
      }
      catch (WebException wex)
      {
        // Example: timeout 2000 with errorOnTimeout false. A script that runs for five seconds
        // trips the timeout, gets a warning, and the method returns true. With errorOnTimeout
        // true, the same case logs an error and returns false.
        if (wex.Status == WebExceptionStatus.Timeout && !errorOnTimeout)
        {
          ServerLog.LogWarning("URL: {0} (Error: {1})", uri, wex.Message);
          return true;
        }
        else
        {
          ServerLog.LogError("URL: {0} (Error: {1})", uri, wex.Message);
        }
      }
      catch (Exception ex)
      {
        ServerLog.LogError("URL: {0} (Error: {1})", uri, ex.Message);
      }
      return false;
    }

    /// <summary>
    /// Builds the CGI URI and hands it to SendWebRequest. As a result, true only means the host
    /// parsed and the request was queued.
    /// </summary>
    public static Boolean FireAndForgetCgi(bool useHttps, String host, Int32 timeout, Boolean errorOnTimeout, String path, params String[] query)
    {
      IPEndPoint iep = IPAddressExtensions.ParseIPEndPoint(host);
      if (iep == null)
      {
        ServerLog.LogError("URL Host '{0}' is invalid.", host);
        return false;
      }

      // generate CGI URI
      Uri uri = BuildCgiUri(useHttps, iep, path, query);

      return SendWebRequest(uri, timeout);
    }

    /// <summary>
    /// Like GetWebResponseString, but returns the whole body, trimmed, instead of only the first
    /// line, and it never rethrows. Any failure is logged and gives false with responseString left
    /// empty.
    /// </summary>
    public static Boolean GetCgiResponse(bool useHttps, String host, String path, out String responseString, params String[] query)
    {
      responseString = "";

      IPEndPoint iep = IPAddressExtensions.ParseIPEndPoint(host);
      if (iep == null)
      {
        ServerLog.LogError("URL Host '{0}' is invalid.", host);
        return false;
      }

      // generate CGI URI
      Uri uri = BuildCgiUri(useHttps, iep, path, query);

      // use raw webrequest/webresponse to capture full response
      try
      {
        using (HttpWebResponse wResponse = GetWebResponse(uri))
        {
          if (wResponse != null && wResponse.StatusCode == HttpStatusCode.OK)
          {
            using (var sr = new StreamReader(wResponse.GetResponseStream()))
            {
              // Trim removes the trailing newline that CGI scripts usually print, so callers can
              // compare the value directly.
              responseString = sr.ReadToEnd().Trim();
              return true;
            }
          }
        }
      }
      catch (WebException wex)
      {
        ServerLog.LogError("URL: {0} (Error: {1})", uri, wex.Message);
      }
      catch (Exception ex)
      {
        ServerLog.LogError("URL: {0} (Error: {1})", uri, ex.Message);
      }
      return false;
    }

    /// <summary>
    /// Variant of GetCgiResponse with a timeout in milliseconds. When errorOnTimeout is false, a
    /// timeout returns true while responseString is still empty, so callers cannot tell a timeout
    /// from an empty reply by the return value alone.
    /// </summary>
    public static Boolean GetCgiResponse(bool useHttps, String host, Int32 timeout, Boolean errorOnTimeout, String path, out String responseString, params String[] query)
    {
      responseString = "";

      IPEndPoint iep = IPAddressExtensions.ParseIPEndPoint(host);
      if (iep == null)
      {
        ServerLog.LogError("URL Host '{0}' is invalid.", host);
        return false;
      }

      // generate CGI URI
      Uri uri = BuildCgiUri(useHttps, iep, path, query);

      // use raw webrequest/webresponse to capture full response
      try
      {
        using (HttpWebResponse wResponse = GetWebResponse(uri, timeout))
        {
          if (wResponse != null && wResponse.StatusCode == HttpStatusCode.OK)
          {
            using (var sr = new StreamReader(wResponse.GetResponseStream()))
            {
              responseString = sr.ReadToEnd().Trim();
              return true;
            }
          }
        }
      }
      catch (WebException wex)
      {
        if (wex.Status == WebExceptionStatus.Timeout && !errorOnTimeout)
        {
          ServerLog.LogWarning("URL: {0} (Error: {1})", uri, wex.Message);
          return true;
        }
        else
        {
          ServerLog.LogError("URL: {0} (Error: {1})", uri, wex.Message);
        }
      }
      catch (Exception ex)
      {
        ServerLog.LogError("URL: {0} (Error: {1})", uri, ex.Message);
      }
      return false;
    }

    /// <summary>
    /// Convenience overload for a script with no query items. The useHttps flag is the last
    /// parameter here, with false as its default.
    /// </summary>
    public static Boolean GetCgiResponse(String host, String scriptName, out String responseString, bool useHttps = false)
    {
      responseString = "";

      IPEndPoint iep = IPAddressExtensions.ParseIPEndPoint(host);
      if (iep == null)
      {
        ServerLog.LogError("URL Host '{0}' is invalid.", host);
        return false;
      }

      // generate CGI URI
      Uri uri = BuildCgiUri(useHttps, iep, scriptName);

      if (useHttps)
        MgrSettings.SetTlsProtocol();

      // use raw webrequest/webresponse to capture full response
      try
      {
        // No timeout is passed, so the HttpWebRequest default applies.
        using (HttpWebResponse wResponse = GetWebResponse(uri))
        {
          if (wResponse != null && wResponse.StatusCode == HttpStatusCode.OK)
          {
            using (var sr = new StreamReader(wResponse.GetResponseStream()))
            {
              responseString = sr.ReadToEnd().Trim();
              return true;
            }
          }
        }
      }
      catch (WebException wex)
      {
        ServerLog.LogError("URL: {0} (Error: {1})", uri, wex.Message);
      }
      catch (Exception ex)
      {
        ServerLog.LogError("URL: {0} (Error: {1})", uri, ex.Message);
      }
      return false;
    }


    /// <summary>
    /// Downloads one file from a plain (non-CGI) path on the host to localFilePath. It returns true
    /// only when a non-empty file ends up on disk. When overwrite is false and the local file
    /// already exists, it gives up before any request is made. Every exception is logged and turned
    /// into false.
    /// </summary>
    public static Boolean DownloadFile(String host, String remoteFilePath, String localFilePath, bool useHttps = false, bool overwrite = true)
    {
      IPEndPoint iep = IPAddressExtensions.ParseIPEndPoint(host);
      if (iep == null)
      {
        ServerLog.LogError("URL Host '{0}' is invalid.", host);
        return false;
      }

      var remoteUri = BuildUri(useHttps, iep, remoteFilePath);
      String remoteUriAuth = remoteUri.GetLeftPart(UriPartial.Authority);
      String remoteFile = (!String.IsNullOrWhiteSpace(remoteUri.Query)) ? remoteUri.PathAndQuery : remoteUri.AbsolutePath;
      var localFile = new FileInfo(localFilePath);

      ServerLog.LogMessage("Downloading '{0}{1}' to '{2}'...", remoteUriAuth, remoteFile, localFile.FullName);
      if (useHttps)
        MgrSettings.SetTlsProtocol();

      try
      {
        // Only timeouts are retried, up to three times, so there are at most four attempts. Any
        // other failure ends the loop at once.
        const int TIMEOUT_RETRIES = 3;
        int timeoutRetries = 0;
        while (true)
        {
          // Refresh is needed because FileInfo caches its state; without it a file written by an
          // earlier attempt would not be seen. The existing file is checked again on every pass,
          // including retries.
          localFile.Refresh();
          if (localFile.Exists)
          {
            if (overwrite)
              localFile.Delete();
            else
            {
              ServerLog.LogError("Can not download '{0}{1}', local file \"{2}\" already exists", remoteUriAuth, remoteFile, localFile.FullName);
              return false;
            }
          }

          {
            using (var webClient = new HttpAgentWebClient() { BaseAddress = remoteUriAuth })
            {
              try
              {
                webClient.DownloadFile(remoteFile, localFilePath);
              }
              catch (WebException webException)
              {
                var response = webException.Response as HttpWebResponse;
                // A 404 gets a warning rather than an error, but it still ends the download with
                // false.
                if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                  ServerLog.LogWarning("'{0}{1}' not found.", remoteUriAuth, remoteFile);
                else if (webException.Message.Contains("The operation has timed out", StringComparison.OrdinalIgnoreCase))
                {
                  // Example: the first three timeouts raise timeoutRetries to 1, 2 and 3 and loop
                  // again. A fourth timeout fails the check, is logged as an error, and the loop
                  // breaks.
                  if (timeoutRetries < TIMEOUT_RETRIES)
                  {
                    ServerLog.LogWarning("Download '{0}{1}' timed out, retrying...", remoteUriAuth, remoteFile);
                    timeoutRetries++;
                    continue;
                  }
                  ServerLog.LogError("Download '{0}{1}' FAILED. ({2})", remoteUriAuth, remoteFile, webException.Message);
                }
                else
                  ServerLog.LogError("Download '{0}{1}' FAILED. ({2})", remoteUriAuth, remoteFile, webException.Message);
                break;
              }
              localFile.Refresh();
              if (localFile.Exists)
              {
                // A zero-length result counts as failure, and the empty file is deleted so it is
                // not mistaken for a valid download later.
                if (localFile.Length == 0)
                {
                  localFile.Delete();
                  return false;
                }

                // generate info about downloaded file
                double filesize = localFile.Length;
                // The size is divided by 1024 while the quotient stays above 1. Example: 1536
                // bytes gives 1.5 after one division, shown as "1.50 KB"; exactly 1024 bytes is
                // not divided and is shown as "1024.00 bytes".
                int outputUnitTypeCount = 0;
                while (filesize / 1024 > 1)
                {
                  filesize = filesize / 1024;
                  outputUnitTypeCount += 1;
                }
                String sizeInBytes = filesize.ToString("F2");
                if (outputUnitTypeCount == 0)
                  sizeInBytes += " bytes";
                else if (outputUnitTypeCount == 1)
                  sizeInBytes += " KB";
                else if (outputUnitTypeCount == 2)
                  sizeInBytes += " MB";
                ServerLog.LogMessage("Download '{0}' ({1}) OK.", localFile.FullName, sizeInBytes);
                return true;
              }
              ServerLog.LogError("Download '{0}' FAILED.", localFile.FullName);
              break;
            }
          }
        }
      }
      catch (Exception ex)
      {
        ServerLog.LogError("Download '{0}{1}' FAILED. ({2})", remoteUriAuth, remoteFile, ex);
      }
      return false;
    }

    /// <summary>
    /// Downloads into the directory destPath under the name the server sends in
    /// Content-Disposition, and reports the full local path through downloadedPath. Without that
    /// header nothing is written, and the method returns false.
    /// </summary>
    public static Boolean DownloadFileToPath(String host, String remoteFilePath, String destPath, out String downloadedPath, bool useHttps = false, bool overwrite = true)
    {
      downloadedPath = "";

      IPEndPoint iep = IPAddressExtensions.ParseIPEndPoint(host);
      if (iep == null)
      {
        ServerLog.LogError("URL Host '{0}' is invalid.", host);
        return false;
      }

      // determine the requested uri components for future use
      var remoteUri = BuildUri(useHttps, iep, remoteFilePath);
      String remoteUriAuth = remoteUri.GetLeftPart(UriPartial.Authority);
      String remoteFile = !String.IsNullOrWhiteSpace(remoteUri.Query) ? remoteUri.PathAndQuery : remoteUri.AbsolutePath;

      ServerLog.LogMessage("Downloading '{0}{1}'...", remoteUriAuth, remoteFile);
      if (useHttps)
        MgrSettings.SetTlsProtocol();

      try
      {
        const int TIMEOUT_RETRIES = 3;
        int timeoutRetries = 0;
        while (true)
        {
          // Each pass of the loop, including each timeout retry, uses a new client.
          using (var webClient = new HttpAgentWebClient() { BaseAddress = remoteUriAuth })
          {
            try
            {
              // first download into memory to determine filename and evaluate response
              webClient.DownloadData(remoteFile);

              // pull filename out of content disposition header
              String filename = "";
              // The body fetched into memory above is used only to obtain the headers. The file
              // itself is fetched again by a second request further down.
              if (!String.IsNullOrEmpty(webClient.ResponseHeaders["Content-Disposition"]))
              {
                // The text after "filename=" (9 characters) is taken, with all quotes removed.
                // Example: 'attachment; filename="fw.bin"' yields "fw.bin".
                filename = webClient.ResponseHeaders["Content-Disposition"]
                  .Substring(webClient.ResponseHeaders["Content-Disposition"].IndexOf("filename=") + 9)
                  .Replace("\"", "");

                var localFile = new FileInfo(Path.Combine(destPath, filename));
                localFile.Refresh();
                if (localFile.Exists)
                {
                  if (overwrite)
                    localFile.Delete();
                  else
                  {
                    ServerLog.LogError("Can not download '{0}{1}', local file \"{2}\" already exists", remoteUriAuth, remoteFile, localFile.FullName);
                    return false;
                  }
                }

                // This second request writes the file; its result is checked the same way as in
                // DownloadFile.
                webClient.DownloadFile(remoteFile, localFile.FullName);
                localFile.Refresh();
                if (localFile.Exists)
                {
                  if (localFile.Length == 0)
                  {
                    localFile.Delete();
                    return false;
                  }

                  // generate info about downloaded file
                  double filesize = localFile.Length;
                  int outputUnitTypeCount = 0;
                  while (filesize / 1024 > 1)
                  {
                    filesize = filesize / 1024;
                    outputUnitTypeCount += 1;
                  }
                  String sizeInBytes = filesize.ToString("F2");
                  if (outputUnitTypeCount == 0)
                    sizeInBytes += " bytes";
                  else if (outputUnitTypeCount == 1)
                    sizeInBytes += " KB";
                  else if (outputUnitTypeCount == 2)
                    sizeInBytes += " MB";

                  downloadedPath = localFile.FullName;
                  ServerLog.LogMessage("Download '{0}' ({1}) OK.", localFile.FullName, sizeInBytes);
                  return true;
                }
                ServerLog.LogError("Download '{0}' FAILED.", localFile.FullName);
              }
            }
            catch (WebException webException)
            {
              var response = webException.Response as HttpWebResponse;
              if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                ServerLog.LogWarning("'{0}{1}' not found.", remoteUriAuth, remoteFile);
              else if (webException.Message.Contains("The operation has timed out", StringComparison.OrdinalIgnoreCase))
              {
                if (timeoutRetries < TIMEOUT_RETRIES)
                {
                  ServerLog.LogWarning("Download '{0}{1}' timed out, retrying...", remoteUriAuth, remoteFile);
                  timeoutRetries++;
                  continue;
                }
                ServerLog.LogError("Download '{0}{1}' FAILED. ({2})", remoteUriAuth, remoteFile, webException.Message);
              }
              else
                ServerLog.LogError("Download '{0}{1}' FAILED. ({2})", remoteUriAuth, remoteFile, webException.Message);
              break;
            }
            // Reached when the header is missing or the written file is absent. The loop ends and
            // false is returned.
            break;
          }
        }
      }
      catch (Exception ex)
      {
        ServerLog.LogError("Download '{0}{1}' FAILED. ({2})", remoteUriAuth, remoteFile, ex);
      }
      return false;
    }

    /// <summary>
    /// Same flow as DownloadFile, except the remote path is built with BuildCgiUri, so the script
    /// runs under cgi-bin with a ".cgi" suffix. It also announces the download at debug level
    /// rather than as a message.
    /// </summary>
    public static Boolean CgiDownloadFile(String host, String remoteFilePath, String localFilePath, bool useHttps = false, bool overwrite = true)
    {
      IPEndPoint iep = IPAddressExtensions.ParseIPEndPoint(host);
      if (iep == null)
      {
        ServerLog.LogError("URL Host '{0}' is invalid.", host);
        return false;
      }

      // generate CGI URI
      var remoteUri = BuildCgiUri(useHttps, iep, remoteFilePath);
      // The authority and the relative path-and-query are split out as in DownloadFile; for
      // example "tools/dump?id=4" becomes "/cgi-bin/tools/dump.cgi?id=4".
      String remoteUriAuth = remoteUri.GetLeftPart(UriPartial.Authority);
      String remoteFile = !String.IsNullOrWhiteSpace(remoteUri.Query) ? remoteUri.PathAndQuery : remoteUri.AbsolutePath;
      var localFile = new FileInfo(localFilePath);

      ServerLog.LogDebug("Downloading from '{0}{1}' to '{2}'...", remoteUriAuth, remoteFile, localFile.FullName);
      if (useHttps)
        MgrSettings.SetTlsProtocol();

      try
      {
        const int TIMEOUT_RETRIES = 3;
        int timeoutRetries = 0;
        // The retry loop works as in DownloadFile: only timeouts are retried, with at most four
        // attempts.
        while (true)
        {
          localFile.Refresh();
          if (localFile.Exists)
          {
            if (overwrite)
              localFile.Delete();
            else
            {
              ServerLog.LogError("Can not download '{0}{1}', local file \"{2}\" already exists", remoteUriAuth, remoteFile, localFile.FullName);
              return false;
            }
          }

          {
            using (var webClient = new HttpAgentWebClient { BaseAddress = remoteUriAuth })
            {
              try
              {
                // The local path is passed as given; localFile is only used for the checks before
                // and after this call.
                webClient.DownloadFile(remoteFile, localFilePath);
              }
              catch (WebException webException)
              {
                var response = webException.Response as HttpWebResponse;
                if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                  ServerLog.LogWarning("'{0}{1}' not found.", remoteUriAuth, remoteFile);
                else if (webException.Message.Contains("The operation has timed out", StringComparison.OrdinalIgnoreCase))
                {
                  if (timeoutRetries < TIMEOUT_RETRIES)
                  {
                    ServerLog.LogWarning("Download from '{0}{1}' timed out, retrying...", remoteUriAuth, remoteFile);
                    timeoutRetries++;
                    continue;
                  }
                  ServerLog.LogError("Download from '{0}{1}' FAILED. ({2})", remoteUriAuth, remoteFile, webException.Message);
                }
                else
                  ServerLog.LogError("Download from '{0}{1}' FAILED. ({2})", remoteUriAuth, remoteFile, webException.Message);
                break;
              }
              localFile.Refresh();
              if (localFile.Exists)
              {
                if (localFile.Length == 0)
                {
                  localFile.Delete();
                  return false;
                }

                // generate info about downloaded file
                double filesize = localFile.Length;
                int outputUnitTypeCount = 0;
                while (filesize / 1024 > 1)
                {
                  filesize = filesize / 1024;
                  outputUnitTypeCount += 1;
                }
                String sizeInBytes = filesize.ToString("F2");
                if (outputUnitTypeCount == 0)
                  sizeInBytes += " bytes";
                else if (outputUnitTypeCount == 1)
                  sizeInBytes += " KB";
                else if (outputUnitTypeCount == 2)
                  sizeInBytes += " MB";
                ServerLog.LogMessage("Download file '{0}' ({1}) OK.", localFile.FullName, sizeInBytes);
                return true;
              }
              ServerLog.LogError("Download file '{0}' FAILED.", localFile.FullName);
              break;
            }
          }
        }
      }
      catch (Exception ex)
      {
        ServerLog.LogError("Download from '{0}{1}' FAILED. ({2})", remoteUriAuth, remoteFile, ex);
      }
      return false;
    }

    /// <summary>
    /// Downloads a file to path specified, useful for multiple file downloads, for example proto{0}.exe as in proto1.exe, proto2.exe etc
    /// </summary>
    /// <param name="host"></param>
    /// <param name="remoteFilePath"></param>
    /// <param name="destPath">Destination path</param>
    /// <param name="downloadedPath">Out path where file was downloaded or empty(ish) string if not</param>
    /// <param name="filename">Optional name for file if download doesn't return Content-Disposition and octet-stream response is provided</param>
    /// <param name="useHttps"></param>
    /// <param name="overwrite"></param>
    /// <returns></returns>
    public static Boolean CgiDownloadFileToPath(String host, String remoteFilePath, String destPath, out String downloadedPath, String filename = "", bool useHttps = false, bool overwrite = true)
    {
      // CGI download into a directory. The local name comes from Content-Disposition, or else from
      // the filename argument when the reply is application/octet-stream. A text/plain reply or a
      // short octet-stream reply is treated as a message from the script: it is logged and false
      // is returned.
      downloadedPath = "";

      IPEndPoint iep = IPAddressExtensions.ParseIPEndPoint(host);
      if (iep == null)
      {
        ServerLog.LogError("Invalid URL host '"+host+"'.");
        return false;
      }

      // determine the requested uri components for future use
      var remoteUri = BuildCgiUri(useHttps, iep, remoteFilePath);
      String remoteUriAuth = remoteUri.GetLeftPart(UriPartial.Authority);
      String remoteFile = !String.IsNullOrWhiteSpace(remoteUri.Query) ? remoteUri.PathAndQuery : remoteUri.AbsolutePath;

      ServerLog.LogDebug("Downloading from '"+remoteUriAuth+remoteFile+"'...");
      if (useHttps)
        MgrSettings.SetTlsProtocol();

      try
      {
        const int TIMEOUT_RETRIES = 3;
        int timeoutRetries = 0;
        while (true)
        {
          using (var webClient = new HttpAgentWebClient() { BaseAddress = remoteUriAuth })
          {
            try
            {
              // first download into memory to determine filename and evaluate response
              var response = webClient.DownloadData(remoteFile);

              // read content length to tell a real file from a short error response
              int contentLength;
              // If Content-Length is missing or unparsable, TryParse leaves contentLength at 0, so
              // the octet-stream branch below treats the reply as short.
              Int32.TryParse(webClient.ResponseHeaders["Content-Length"], out contentLength);

              // Without a content type the reply cannot be classified, so the download is
              // abandoned before anything is written.
              String contentType = webClient.ResponseHeaders[HttpResponseHeader.ContentType];
              if (String.IsNullOrWhiteSpace(contentType))
              {
                ServerLog.LogError("(" + remoteUriAuth + remoteFile + ") Unable to determine response content type.");
                return false;
              }

              // look for Content-Disposition header with filename info if present
              String id = webClient.ResponseHeaders["Content-Disposition"];
              // A filename from the server takes priority over the caller's filename argument.
              if (!String.IsNullOrWhiteSpace(id))
                filename = webClient.ResponseHeaders["Content-Disposition"].Substring(webClient.ResponseHeaders["Content-Disposition"].IndexOf("filename=") + 9).Replace("\"", "");
              // handle octet stream
              else
                if (contentType.EqualsIgnoreCase("application/octet-stream"))
              {
                // check for supplied filename
                if (String.IsNullOrWhiteSpace(filename))
                {
                  // An octet-stream reply without Content-Disposition has no name of its own, so
                  // the caller has to supply one.
                  ServerLog.LogError("Unable to download from '" + remoteUriAuth + remoteFile + "', no local filename specified.");
                  return false;
                }

                // a short response is not the expected file
                if (contentLength < 1024)
                {
                  webClient.DownloadData(remoteFile);
                  // Example: a 200-byte octet-stream reply is under the 1024-byte limit, so its
                  // bytes are decoded as UTF-8, logged as a warning, and no file is written.
                  var rStr = Encoding.UTF8.GetString(response);
                  ServerLog.LogDebug(Level.Warning, rStr);
                  return false;
                }
              }
              else
              {
                // Content types other than octet-stream and text/plain fall through and are saved
                // under the caller's filename.
                if (contentType.EqualsIgnoreCase("text/plain"))
                {
                  // a plain text response is a message rather than the file, just log it
                  var rStr = Encoding.ASCII.GetString(response);
                  ServerLog.LogDebug(Level.Warning, rStr);
                  return false;
                }
              }

              // remove any directory info that comes with the filename.
              filename = Path.GetFileName(filename);

              // Path.GetFileName has already stripped any directory part, so "../bin/tool.exe"
              // from a header is saved as "tool.exe" inside destPath.
              var localFile = new FileInfo(Path.Combine(destPath, filename));
              localFile.Refresh();
              if (localFile.Exists)
              {
                if (overwrite)
                  localFile.Delete();
                else
                {
                  ServerLog.LogError("Can not download '{0}{1}', local file \"{2}\" already exists", remoteUriAuth, remoteFile, localFile.FullName);
                  return false;
                }
              }

              // This second request writes the file. The earlier in-memory request served only to
              // inspect the headers and the body.
              webClient.DownloadFile(remoteFile, localFile.FullName);
              localFile.Refresh();
              if (localFile.Exists)
              {
                if (localFile.Length == 0)
                {
                  localFile.Delete();
                  return false;
                }

                // generate info about downloaded file
                double filesize = localFile.Length;
                int outputUnitTypeCount = 0;
                while (filesize / 1024 > 1)
                {
                  filesize = filesize / 1024;
                  outputUnitTypeCount += 1;
                }
                String sizeInBytes = filesize.ToString("F2");
                if (outputUnitTypeCount == 0)
                  sizeInBytes += " bytes";
                else if (outputUnitTypeCount == 1)
                  sizeInBytes += " KB";
                else if (outputUnitTypeCount == 2)
                  sizeInBytes += " MB";

                downloadedPath = localFile.FullName;
                ServerLog.LogMessage("Download file '{0}' ({1}) OK.", localFile.FullName, sizeInBytes);
                return true;
              }
              ServerLog.LogError("Download file '{0}' FAILED.", localFile.FullName);
            }
            catch (WebException webException)
            {
              var response = webException.Response as HttpWebResponse;
              if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                ServerLog.LogWarning("'{0}{1}' not found.", remoteUriAuth, remoteFile);
              else if (webException.Message.Contains("The operation has timed out", StringComparison.OrdinalIgnoreCase))
              {
                if (timeoutRetries < TIMEOUT_RETRIES)
                {
                  ServerLog.LogWarning("Download from '{0}{1}' timed out, retrying...", remoteUriAuth, remoteFile);
                  timeoutRetries++;
                  continue;
                }
                ServerLog.LogError("Download from '{0}{1}' FAILED. ({2})", remoteUriAuth, remoteFile, webException.Message);
              }
              else
                ServerLog.LogError("Download from '{0}{1}' FAILED. ({2})", remoteUriAuth, remoteFile, webException.Message);
              break;
            }
            // Reached when the file could not be confirmed on disk after the download. The loop
            // ends and false is returned.
            break;
          }
        }
      }
      catch (Exception ex)
      {
        ServerLog.LogError("Download from '{0}{1}' FAILED. ({2})", remoteUriAuth, remoteFile, ex);
      }
      return false;
    }

    /// <summary>
    /// Sends the local file to the host with the PUT method through the web client. It returns
    /// false without sending anything when the file is missing or empty. Any exception during the
    /// upload is logged and gives false.
    /// </summary>
    public static Boolean UploadFile(String host, String remoteFilePath, String localFilePath, bool useHttps = false)
    {
      var fileInfo = new FileInfo(localFilePath);
      // The host string is used as given, not parsed into an endpoint, so it may be a name or
      // include a port.
      var url = String.Format("http{0}://{1}", useHttps ? "s" : "", host);
      // Leading slashes are trimmed from this path further down, so it resolves relative to the
      // base address; "/upload/a.bin" becomes "upload/a.bin".
      var destFile = remoteFilePath;
      double dsize = 0;
      int isize = 0;
      String sizeInBytes = "";

      // clean up so we can prefix with host below
      destFile = destFile.TrimStart('/');

      // exist?
      if (!fileInfo.Exists)
      {
        ServerLog.LogError("Upload file '{0}' does not exist.", fileInfo.FullName);
        return false;
      }
      // size?
      if (fileInfo.Length == 0)
      {
        ServerLog.LogError("Upload file '{0}' is empty.", fileInfo.FullName);
        return false;
      }

      try
      {
        // get the file size
        dsize = fileInfo.Length;
        isize = 0;
        // The size is scaled as in the download methods; for example, 3 MB (3145728 bytes) is
        // shown as "3.00 MB".
        while (dsize / 1024 > 1)
        {
          dsize = dsize / 1024;
          isize += 1;
        }
        sizeInBytes = dsize.ToString("F2");
        if (isize == 0)
          sizeInBytes += " bytes";
        else if (isize == 1)
          sizeInBytes += " KB";
        else if (isize == 2)
          sizeInBytes += " MB";
        ServerLog.LogMessage("Uploading '{0}' ({1}) to '{2}'...", fileInfo.FullName, sizeInBytes, url, destFile);
        if (useHttps)
          MgrSettings.SetTlsProtocol();
        {
          using (var webClient = new HttpAgentWebClient() { BaseAddress = url })
          {
            // The method argument makes the client send the file with PUT to the base address plus
            // destFile.
            webClient.UploadFile(destFile, "PUT", fileInfo.FullName);
          }
        }
        ServerLog.LogMessage("Upload '{0}' ({1}) OK.", fileInfo.FullName, sizeInBytes);
        return true;
      }
      catch (Exception ex)
      {
        ServerLog.LogError("Upload '{0}' FAILED. ({1})", fileInfo.FullName, ex.Message);
      }
      return false;
    }

    /// <summary>
    /// Uploads a local file by PUT to a full URI, with the body as application/octet-stream. It
    /// returns true only when the server answers 200 or 201. A missing or empty file gives false
    /// before any request is made.
    /// </summary>
    public static Boolean PutFile(String localFilePath, String uriString)
    {
      Boolean success = false;
      var fileInfo = new FileInfo(localFilePath);
      String sizeInBytes;

      // exist?
      if (!fileInfo.Exists)
      {
        ServerLog.LogError("Upload file '{0}' does not exist.", fileInfo.FullName);
        return false;
      }
      // size?
      if (fileInfo.Length == 0)
      {
        ServerLog.LogError("Upload file '{0}' is empty.", fileInfo.FullName);
        return false;
      }

      try
      {
        // get the file size
        double fileSize = fileInfo.Length;
        Int32 outputUnitTypeIndex = 0;
        while (fileSize / 1024 > 1)
        {
          fileSize = fileSize / 1024;
          outputUnitTypeIndex += 1;
        }
        // Unlike the other size messages, this one uses ToString without "F2", so the value shows
        // all its digits, for example "1.5 KB".
        sizeInBytes = fileSize.ToString();
        if (outputUnitTypeIndex == 0)
          sizeInBytes += " bytes";
        else if (outputUnitTypeIndex == 1)
          sizeInBytes += " KB";
        else if (outputUnitTypeIndex == 2)
          sizeInBytes += " MB";
        ServerLog.LogMessage("Uploading '{0}' ({1}) to '{2}'...", fileInfo.FullName, sizeInBytes, uriString);
        // FileShare.ReadWrite lets the file be opened even while another process has it open for
        // writing. The whole file is loaded into memory.
        using (var fileStream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
          // read all data from this file
          var buffer = new Byte[fileStream.Length];
          // A single Read call fills the buffer. If it reads nothing, no request is sent and the
          // method returns false.
          if (fileStream.Read(buffer, 0, (Int32)fileStream.Length) > 0)
          {
            // create http request for put
            var request = (HttpWebRequest)WebRequest.Create(uriString);
            request.Method = "PUT";
            request.ContentType = "application/octet-stream";
            // ContentLength is set to the full buffer size before the request stream is opened, so
            // the body length is declared up front.
            request.ContentLength = buffer.Length;
            request.KeepAlive = true;
            if (_bypassProxy)
              request.Proxy = null;

            // use http stream to write data
            using (Stream putStream = request.GetRequestStream())
            {
              putStream.Write(buffer, 0, buffer.Length);
            }
            // HttpWebRequest throws a WebException for error statuses, so those failures go to the
            // catch below rather than the else branch.
            using (var response = (HttpWebResponse)request.GetResponse())
            {
              if (response != null)
              {
                // Servers may answer a PUT with 201 Created for a new file or 200 OK for a
                // replaced one; both count as success.
                if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
                {
                  ServerLog.LogMessage("Upload to '{0}' ({1}) OK.", uriString, sizeInBytes);
                  success = true;
                }
                else
                {
                  ServerLog.LogError("Upload to '{0}' FAILED. ({1})", uriString, response.StatusCode.ToString());
                  success = false;
                }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        ServerLog.LogError("Upload to '{0}' FAILED. ({1})", uriString, ex.Message);
        return false;
      }
      return success;
    }
  }
}
