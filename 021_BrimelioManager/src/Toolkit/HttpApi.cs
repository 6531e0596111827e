/*
 * Wraps the Windows HTTP Server API (httpapi.dll) to read, create and replace two kinds of service
 * configuration: URL reservations with their security descriptors, and SSL certificate bindings
 * for an IP address and port. Every public operation opens an ApiDriver in a using block, so
 * HttpInitialize runs before the configuration call and HttpTerminate runs after it. Managed
 * structs are marshaled into CoTaskMem buffers for the native calls, and those buffers are freed
 * in finally blocks. Query results are marshaled back into structs, or into
 * HttpServiceConfigSslInfo for SSL bindings. Non-zero native status codes surface as
 * Win32Exception.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Brimelio.Manager.Logging;




namespace Brimelio.Manager.Toolkit
{
	public class HttpApi
	{
		/// <summary>
		/// The members are numbered from 0 in declaration order and passed straight to the native
		/// functions as the config id, so reordering or inserting a member changes which
		/// configuration set is addressed.
		/// </summary>
		private enum HTTP_SERVICE_CONFIG_ID
		{
			HttpServiceConfigIPListenList = 0,
			HttpServiceConfigSSLCertInfo,
			HttpServiceConfigUrlAclInfo,
			HttpServiceConfigTimeout,
			HttpServiceConfigCache,
			HttpServiceConfigSslSniCertInfo,
			HttpServiceConfigSslCcsCertInfo,
			HttpServiceConfigMax
		}

		/// <summary>
		/// Only the Exact value is used here. The native side reads this as the first field of the
		/// query structs, so its numeric values must stay in this order.
		/// </summary>
		public enum HTTP_SERVICE_CONFIG_QUERY_TYPE
		{
			HttpServiceConfigQueryExact = 0,
			HttpServiceConfigQueryNext,
			HttpServiceConfigQueryMax
		}

		/// <summary>
		/// Scopes one HttpInitialize/HttpTerminate pair. Initialized tracks whether the native
		/// library currently counts this instance as initialized, which makes Open and Close safe
		/// to call repeatedly.
		/// </summary>
		internal class ApiDriver : IDisposable
		{
			public const uint HTTP_INITIALIZE_CONFIG = 2;

			/// <summary>
			/// Version 1.0 is passed to HttpInitialize. Changing it through ApiVersion only takes
			/// effect on the next Open while Initialized is false.
			/// </summary>
			private HTTPAPI_VERSION apiVersion = new HTTPAPI_VERSION(1, 0);

		    public HttpApi.ApiDriver.HTTPAPI_VERSION ApiVersion
		    {
		        get { return apiVersion; }
		        set { apiVersion = value; }
		    }

		    public bool Initialized { get; private set; }



			/// <summary>
			/// Two ushort fields with Pack = 2 give a 4-byte struct that is passed by value to
			/// HttpInitialize.
			/// </summary>
			[StructLayout(LayoutKind.Sequential, Pack = 2)]
			public struct HTTPAPI_VERSION
			{
				public ushort HttpApiMajorVersion;
				public ushort HttpApiMinorVersion;

				public HTTPAPI_VERSION(ushort majorVersion, ushort minorVersion)
				{
					HttpApiMajorVersion = majorVersion;
					HttpApiMinorVersion = minorVersion;
				}
			}



			[DllImport(HttpApiDriverName, ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
			internal static extern uint HttpInitialize(HTTPAPI_VERSION Version, uint Flags, IntPtr pReserved);

			[DllImport(HttpApiDriverName, ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
			internal static extern uint HttpTerminate(uint Flags, IntPtr pReserved);



			/// <summary>
			/// Returns null instead of throwing when initialization fails, so every caller must
			/// check for null before using the driver.
			/// </summary>
			public static ApiDriver Initialize()
			{
				var driver = new ApiDriver();
				return driver.Open() ? driver : null;
			}

			/// <summary>
			/// A call while already initialized returns true without calling native code again. A
			/// non-zero native status returns false. An exception, such as the DLL failing to load,
			/// is logged and also yields false.
			/// </summary>
			public bool Open()
			{
				try
				{
					if (!Initialized)
					{
						var errorCode = HttpInitialize(apiVersion, HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
						Initialized = errorCode == 0;
						return Initialized;
					}

					return true;
				}
				catch (Exception ex)
				{
					Logging.Log.LogException(ex);
				}

				return Initialized = false;
			}

			/// <summary>
			/// Terminates with the same flag used at initialization. Exceptions are logged, not
			/// thrown, so Dispose at the end of a using block never throws from here.
			/// </summary>
			public void Close()
			{
				try
				{
					if (Initialized)
					{
						var errorCode = HttpTerminate(HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
						Initialized = errorCode == 0;
					}
				}
				catch (Exception ex)
				{
					Logging.Log.LogException(ex);
				}
			}

			/// <summary>
			/// Lets callers rely on using blocks so HttpTerminate runs even when the configuration
			/// call throws.
			/// </summary>
			public void Dispose()
			{
				Close();
			}
		}



		public const uint HTTP_SERVICE_CONFIG_SSL_FLAG_USE_DS_MAPPER = 1;
		public const uint HTTP_SERVICE_CONFIG_SSL_FLAG_NEGOTIATE_CLIENT_CERT = 2;
		public const uint HTTP_SERVICE_CONFIG_SSL_FLAG_NO_RAW_FILTER = 4;

		private const string HttpApiDriverName = "httpapi.dll";
		/// <summary>
		/// Applied by ReserveUrl whenever the caller passes no descriptor.
		/// </summary>
		private const string DEFAULT_SECURITY_DESCRIPTOR = "D:(A;;GX;;;WD)";



		[DllImport(HttpApiDriverName, EntryPoint = "HttpQueryServiceConfiguration", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
		static extern uint HttpQueryServiceConfiguration(IntPtr ServiceIntPtr,
			HTTP_SERVICE_CONFIG_ID ConfigId,
			IntPtr pInputConfigInfo,
			int InputConfigInfoLength,
			IntPtr pOutputConfigInfo,
			int OutputConfigInfoLength,
			[Optional] out int pReturnLength,
			IntPtr pOverlapped);

		[DllImport(HttpApiDriverName, EntryPoint = "HttpDeleteServiceConfiguration", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
		static extern uint HttpDeleteServiceConfiguration(IntPtr ServiceIntPtr,
			HTTP_SERVICE_CONFIG_ID ConfigId,
			IntPtr pConfigInformation,
			int ConfigInformationLength,
			IntPtr pOverlapped);

		[DllImport(HttpApiDriverName, EntryPoint = "HttpSetServiceConfiguration", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
		static extern uint HttpSetServiceConfiguration(IntPtr ServiceHandle,
			HTTP_SERVICE_CONFIG_ID ConfigId,
			IntPtr pConfigInformation,
			int ConfigInformationLength,
			IntPtr pOverlapped);



		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct HTTP_SERVICE_CONFIG_IP_LISTEN_PARAM
		{
			public ushort AddrLength;
			public IntPtr pAddress;
		}



		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct HTTP_SERVICE_CONFIG_SSL_QUERY
		{
			public HTTP_SERVICE_CONFIG_QUERY_TYPE QueryDesc;
			public HTTP_SERVICE_CONFIG_SSL_KEY KeyDesc;
			public uint dwToken;
		}

		/// <summary>
		/// pIpPort must point at a serialized socket address that stays at a fixed location for the
		/// whole native call, which is why callers pin the byte array it refers to.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct HTTP_SERVICE_CONFIG_SSL_KEY
		{
			public IntPtr pIpPort;
		}

		/// <summary>
		/// Field order and sizes must match the native parameter block exactly, because
		/// StructureToPtr writes the fields sequentially. The string fields are marshaled as
		/// pointers to UTF-16 strings.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct HTTP_SERVICE_CONFIG_SSL_PARAM
		{
			public Int32 SslHashLength;
			public IntPtr pSslHash;
			public Guid AppId;

			[MarshalAs(UnmanagedType.LPWStr)]
			public String pSslCertStoreName;
			public uint DefaultCertCheckMode;
			public Int32 DefaultRevocationFreshnessTime;
			public Int32 DefaultRevocationUrlRetrievalTimeout;

			[MarshalAs(UnmanagedType.LPWStr)]
			public String pDefaultSslCtlIdentifier;

			[MarshalAs(UnmanagedType.LPWStr)]
			public String pDefaultSslCtlStoreName;
			public uint DefaultFlags;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct HTTP_SERVICE_CONFIG_SSL_SET
		{
			public HTTP_SERVICE_CONFIG_SSL_KEY KeyDesc;
			public HTTP_SERVICE_CONFIG_SSL_PARAM ParamDesc;
		}



		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct HTTP_SERVICE_CONFIG_URLACL_QUERY
		{
			public HTTP_SERVICE_CONFIG_QUERY_TYPE QueryDesc;
			public HTTP_SERVICE_CONFIG_URLACL_KEY KeyDesc;
			public uint dwToken;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct HTTP_SERVICE_CONFIG_URLACL_SET
		{
			public HTTP_SERVICE_CONFIG_URLACL_KEY KeyDesc;
			public HTTP_SERVICE_CONFIG_URLACL_PARAM ParamDesc;
		}

		/// <summary>
		/// The URL prefix is the lookup key for queries and the identity used by set and delete.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct HTTP_SERVICE_CONFIG_URLACL_KEY
		{
			[MarshalAs(UnmanagedType.LPWStr)]
			public string pUrlPrefix;

			public HTTP_SERVICE_CONFIG_URLACL_KEY(string urlPrefix)
			{
				pUrlPrefix = urlPrefix;
			}
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct HTTP_SERVICE_CONFIG_URLACL_PARAM
		{
			[MarshalAs(UnmanagedType.LPWStr)]
			public string pStringSecurityDescriptor;

			public HTTP_SERVICE_CONFIG_URLACL_PARAM(string securityDescriptor)
			{
				pStringSecurityDescriptor = securityDescriptor;
			}
		}



		/// <summary>
		/// Queries one exact URL reservation. It returns the marshaled entry on success and throws
		/// Win32Exception for any non-zero native status, such as no matching reservation.
		/// </summary>
		public static HTTP_SERVICE_CONFIG_URLACL_SET QueryServiceUrlAclConfig(string networkUrl)
		{
			var result = (uint)0;
			var inputPtr = IntPtr.Zero;
			var outputPtr = IntPtr.Zero;
			var entry = default(HTTP_SERVICE_CONFIG_URLACL_SET);

			try
			{
				using (ApiDriver driver = ApiDriver.Initialize())
				{
					if (driver != null)
					{
						var queryConfig = new HTTP_SERVICE_CONFIG_URLACL_QUERY()
						{
							QueryDesc = HTTP_SERVICE_CONFIG_QUERY_TYPE.HttpServiceConfigQueryExact,
							KeyDesc = new HTTP_SERVICE_CONFIG_URLACL_KEY(networkUrl),
							dwToken = 0
						};

						// The query struct is written once and reused unchanged for every attempt
						// in the retry loop below.
						inputPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_URLACL_QUERY)));
						Marshal.StructureToPtr(queryConfig, inputPtr, false);

						int returnLen = 0;
						var inputSize = Marshal.SizeOf(queryConfig);
						do
						{
							// Free the Previous Memory ,The next size is calculated by native method
							if (outputPtr != IntPtr.Zero)
							{
								Marshal.FreeCoTaskMem(outputPtr);
							}
							// The first pass allocates a zero-length buffer, so the native call
							// reports the required size in returnLen together with status 122. The
							// loop then frees that buffer and retries at the reported size. For
							// example, 0 bytes leads to 122 with returnLen set to the needed size
							// N, and the retry with N bytes returns 0.
							outputPtr = Marshal.AllocCoTaskMem(Convert.ToInt32(returnLen));
							result = HttpQueryServiceConfiguration(IntPtr.Zero,
								HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo,
								inputPtr,
								Marshal.SizeOf(queryConfig),
								outputPtr,
								returnLen,
								out returnLen,
								IntPtr.Zero);

						} while (result == 122L);//Insufficient buffer

						if (result == 0)
						{
							// PtrToStructure copies the LPWStr fields into managed strings, so the
							// entry stays usable after the finally block frees outputPtr.
							entry = (HTTP_SERVICE_CONFIG_URLACL_SET)Marshal.PtrToStructure(outputPtr, typeof(HTTP_SERVICE_CONFIG_URLACL_SET));
						}
					}
				}
			}
			finally
			{
				// Runs on both success and exception, so neither native buffer outlives the call.
				if (inputPtr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(inputPtr);
				}

				if (outputPtr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(outputPtr);
				}
			}

			if (result != 0)
			{
				throw new Win32Exception(Convert.ToInt32(result));
			}

			return entry;
		}

		/// <summary>
		/// Turns the throwing query into a yes/no answer. Any exception is swallowed and reported
		/// as false. A match also requires the returned prefix to equal the input ignoring case.
		/// </summary>
		public static bool UrlReservationExists(string networkUrl)
		{
			try
			{

				if (!networkUrl.IsEmpty())
				{
					var entry = QueryServiceUrlAclConfig(networkUrl);
					return networkUrl.EqualsIgnoreCase(entry.KeyDesc.pUrlPrefix);
				}

			}
			catch (Win32Exception ex)
			{
				var msg = ex.Message;
			}
			catch (Exception ex)
			{
				var msg = ex.Message;
			}

			return false;
		}

		/// <summary>
		/// Creates a URL reservation, or replaces an existing one. Returns true unless the final
		/// native status is non-zero, in which case a Win32Exception is thrown.
		/// </summary>
		public static bool ReserveUrl(string networkUrl, string securityDescriptor = "")
		{
			var result = (uint)0;
			var pConfigInfo = IntPtr.Zero;

			if (securityDescriptor.IsEmpty())
			{
				securityDescriptor = DEFAULT_SECURITY_DESCRIPTOR;
			}

			try
			{
				using (ApiDriver driver = ApiDriver.Initialize())
				{
					if (driver != null)
					{

						var newEntry = new HTTP_SERVICE_CONFIG_URLACL_SET()
						{
							KeyDesc = new HTTP_SERVICE_CONFIG_URLACL_KEY(networkUrl),
							ParamDesc = new HTTP_SERVICE_CONFIG_URLACL_PARAM(securityDescriptor)
						};

						// One buffer serves all three native calls below, since set and delete
						// both take the full key-plus-parameter struct.
						pConfigInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_URLACL_SET)));
						Marshal.StructureToPtr(newEntry, pConfigInfo, false);

						result = HttpSetServiceConfiguration(IntPtr.Zero,
							HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo,
							pConfigInfo,
							Marshal.SizeOf(newEntry),
							IntPtr.Zero);

						//already exists, overwrite it
						if (result == ErrorManager.ERROR_ALREADY_EXISTS)
						{
							// There is no in-place update here. An existing reservation is deleted
							// and the set is retried, so the new security descriptor replaces the
							// old one. If the delete fails, its status is what gets thrown.
							result = HttpDeleteServiceConfiguration(IntPtr.Zero,
								HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo,
								pConfigInfo,
								Marshal.SizeOf(newEntry),
								IntPtr.Zero);

							if (result == 0)
							{
								result = HttpSetServiceConfiguration(IntPtr.Zero,
									HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo,
									pConfigInfo,
									Marshal.SizeOf(newEntry),
									IntPtr.Zero);
							}
						}
					}
				}
			}
			finally
			{

				if (pConfigInfo != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(pConfigInfo);
				}
			}

			if (result != 0)
			{
				throw new Win32Exception(Convert.ToInt32(result));
			}

			return true;
		}



		/// <summary>
		/// Holds a copy of one SSL binding read from native memory. The endpoint bytes and hash are
		/// copied out at construction, so the object does not depend on the native buffer
		/// afterwards.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public class HttpServiceConfigSslInfo
		{
			private HTTP_SERVICE_CONFIG_SSL_KEY? KeyDesc;
			private HTTP_SERVICE_CONFIG_SSL_PARAM? ParamDesc;

			/// <summary>
			/// 16 bytes is the size of a serialized IPv4 socket address: family in bytes 0–1, port
			/// in bytes 2–3, address in bytes 4–7.
			/// </summary>
			private byte[] endPointBytes = new byte[16];
			private byte[] sslHash = new byte[0];



			/// <summary>
			/// Reads only the low byte of the family field, which is enough for family values below
			/// 256.
			/// </summary>
			public AddressFamily AddressFamily
			{
				get { return (AddressFamily)endPointBytes[0]; }
			}

			/// <summary>
			/// Takes the four address bytes at offset 4, so it yields an IPv4 address whatever the
			/// family byte says.
			/// </summary>
			public IPAddress IPAddress
			{
				get
				{
					byte[] raw = new byte[4];
					Array.Copy(endPointBytes, 4, raw, 0, raw.Length);
					return new IPAddress(raw);
				}
			}

			/// <summary>
			/// The port is stored big-endian. Port 443 (0x01BB) is stored as bytes 0x01, 0xBB,
			/// which gives (1 &lt;&lt; 8) + 187 = 443.
			/// </summary>
			public int Port
			{
				get { return (endPointBytes[2] << 8) + endPointBytes[3]; }
			}

			public byte[] SslHash
			{
				get { return sslHash; }
			}

			public string SslHashString
			{
				get
				{
					if (sslHash == null || sslHash.Length == 0)
					{
						return null;
					}

					// The "x2" format pads to two digits, so bytes below 0x10 keep a leading
					// zero. For example, { 0x0A, 0xFF } becomes "0aff".
					return sslHash.Select(b => b.ToString("x2")).Aggregate((r, n) => r + n);
				}
			}

			/// <summary>
			/// Format "B" wraps the GUID in braces with hyphens, for example
			/// {00000000-0000-0000-0000-000000000000}.
			/// </summary>
			public string ApplicationId
			{
				get
				{
					if (ParamDesc == null)
					{
						return null;
					}

					HttpApi.HTTP_SERVICE_CONFIG_SSL_PARAM param = ParamDesc.Value;
					return param.AppId.ToString("B");
				}
			}

			public string CertificateStoreName
			{
				get
				{
					if (ParamDesc == null)
					{
						return null;
					}

					return ParamDesc.Value.pSslCertStoreName;
				}
			}

			/// <summary>
			/// Without parameter data this falls back to CheckClientCertRevocation, which is value
			/// 0.
			/// </summary>
			public HttpApi.CertCheckMode DefaultCertCheckMode
			{
				get
				{
					if (ParamDesc == null)
					{
						return HttpApi.CertCheckMode.CheckClientCertRevocation;
					}

					return (HttpApi.CertCheckMode)ParamDesc.Value.DefaultCertCheckMode;
				}
			}

			/// <summary>
			/// Looks up the DescriptionAttribute on the enum field whose name matches the current
			/// value. A value that is not a single named member, such as 3, formats as "3", finds
			/// no field and returns "".
			/// </summary>
			public string CertCheckModeDescription
			{
				get
				{
					FieldInfo fieldInfo = null;
					Attribute[] attribs = null;

					if (null != (fieldInfo = DefaultCertCheckMode.GetType().GetField(DefaultCertCheckMode.ToString())))
					{
						attribs = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);

						if (attribs != null && attribs.Length > 0)
						{
							var att = attribs[0] as DescriptionAttribute;
							if (!att.Description.IsEmpty())
							{
								return att.Description;
							}
						}
					}

					return "";
				}
			}



			public HttpServiceConfigSslInfo()
			{

			}

			/// <summary>
			/// Must run while the native output buffer is still allocated, because pIpPort and
			/// pSslHash point at memory that the query's finally block frees afterwards.
			/// </summary>
			public HttpServiceConfigSslInfo(HTTP_SERVICE_CONFIG_SSL_SET nativeStruct)
			{
				KeyDesc = nativeStruct.KeyDesc;
				ParamDesc = nativeStruct.ParamDesc;

				if (KeyDesc != null)
				{
					Marshal.Copy(KeyDesc.Value.pIpPort, endPointBytes, 0, endPointBytes.Length);
				}

				if (ParamDesc != null)
				{
					// The hash length comes from the native struct, so a zero length leaves an
					// empty array rather than null.
					sslHash = new byte[ParamDesc.Value.SslHashLength];
					Marshal.Copy(ParamDesc.Value.pSslHash, sslHash, 0, sslHash.Length);
				}
			}
		}

		/// <summary>
		/// Values match the native check-mode flags, and the Description texts feed
		/// CertCheckModeDescription.
		/// </summary>
		public enum CertCheckMode : uint
		{
			[Description("Enables the client certificate revocation check.")]
			CheckClientCertRevocation = 0,

			[Description("Client certificate is not to be verified for revocation.")]
			DontCheckClientCertRevocation = 1,

			[Description("Only cached certificate revocation is to be used.")]
			OnlyCachedCertRevocation = 2,

			[Description("The DefaultRevocationFreshnessTime setting is enabled.")]
			UseDefaultRevocationFreshnessTime = 4,

			[Description("No usage check is to be performed.")]
			NoUsageCheck = 0x00010000,
		}



		/// <summary>
		/// Queries the SSL binding for an exact address and port using the same grow-and-retry
		/// buffer loop as the URL query. It returns a populated HttpServiceConfigSslInfo on success
		/// and throws Win32Exception for a non-zero status, such as when no binding exists.
		/// </summary>
		public static HttpServiceConfigSslInfo QueryServiceSslConfig(IPAddress ipAddress, int port)
		{
			var result = 0u;
			IntPtr pInputConfigInfo = IntPtr.Zero;
			IntPtr pOutputConfigInfo = IntPtr.Zero;

			try
			{
				using (ApiDriver driver = ApiDriver.Initialize())
				{
					if (driver != null)
					{
						IPEndPoint endPoint = new IPEndPoint(ipAddress, port);
						// Serialize produces the sockaddr byte layout that the native key expects,
						// including family and big-endian port.
						SocketAddress ipAddr = endPoint.Serialize();

						byte[] rawAddr = new byte[ipAddr.Size];
						// Pinning keeps the array from being moved by the garbage collector while
						// its address sits inside the marshaled query struct.
						GCHandle addrHandle = GCHandle.Alloc(rawAddr, GCHandleType.Pinned);

						for (int i = 0; i < ipAddr.Size; i++)
						{
							rawAddr[i] = ipAddr[i];
						}

						HttpApi.HTTP_SERVICE_CONFIG_SSL_KEY key = new HTTP_SERVICE_CONFIG_SSL_KEY();
						key.pIpPort = addrHandle.AddrOfPinnedObject();

						HttpApi.HTTP_SERVICE_CONFIG_SSL_QUERY queryConfig = new HTTP_SERVICE_CONFIG_SSL_QUERY
						{
							QueryDesc = HTTP_SERVICE_CONFIG_QUERY_TYPE.HttpServiceConfigQueryExact,
							KeyDesc = key,
							dwToken = 0
						};

						pInputConfigInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_SSL_QUERY)));
						Marshal.StructureToPtr(queryConfig, pInputConfigInfo, false);

						int returnLength = 0;
						var inputSize = Marshal.SizeOf(queryConfig);
						do
						{
							//Free the previous memory. The next size is calculated by native method.
							if (pOutputConfigInfo != IntPtr.Zero)
							{
								Marshal.FreeCoTaskMem(pOutputConfigInfo);
							}

							pOutputConfigInfo = Marshal.AllocCoTaskMem(Convert.ToInt32(returnLength));

							result = HttpQueryServiceConfiguration(
								IntPtr.Zero,
								HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo,
								pInputConfigInfo,
								Marshal.SizeOf(queryConfig),
								pOutputConfigInfo,
								returnLength,
								out returnLength,
								IntPtr.Zero);
						}
						while (result == 122L); //Insufficient Buffer

						if (result == 0)
						{
							// The wrapper is built inside the try block, so its constructor copies
							// the endpoint and hash before the finally block frees the output
							// buffer.
							var entry = (HTTP_SERVICE_CONFIG_SSL_SET)Marshal.PtrToStructure(pOutputConfigInfo, typeof(HTTP_SERVICE_CONFIG_SSL_SET));
							return new HttpServiceConfigSslInfo(entry);
						}
					}
				}
			}
			finally
			{
				if (pInputConfigInfo != IntPtr.Zero) Marshal.FreeCoTaskMem(pInputConfigInfo);
				if (pOutputConfigInfo != IntPtr.Zero) Marshal.FreeCoTaskMem(pOutputConfigInfo);
			}

			if (result != 0)
			{
				throw new Win32Exception(Convert.ToInt32(result));
			}

			return null;
		}

		/// <summary>
		/// Reports whether a binding exists for the endpoint and, when a hash is given, whether it
		/// matches byte for byte. A null hash means any binding counts.
		/// </summary>
		public static bool CertificateBindingExists(IPAddress ipAddress, int port, byte[] certHash = null)
		{
			try
			{
				var binding = QueryServiceSslConfig(ipAddress, port);

				if (binding != null)
				{
					if (certHash != null)
					{
						return certHash.SequenceEqual(binding.SslHash);
					}
					else
					{
						return true;
					}
				}
			}
			catch (Win32Exception wEx)
			{
				// No binding comes back as ERROR_FILE_NOT_FOUND. That case is logged as a warning
				// and reported as false, while any other native error is logged and rethrown.
				if (wEx.NativeErrorCode == ErrorManager.ERROR_FILE_NOT_FOUND)
					Brimelio.Manager.Logging.Log.LogException(Level.Warning,wEx, false);// File Not found does not need to be logged as an error
				else
				{
					Log.LogException(wEx);
					throw wEx;
				}
			}

			return false;
		}

		/// <summary>
		/// Binds a certificate, identified by its hash in the local machine "My" store, to an
		/// address and port. An existing binding is replaced, and a non-zero final status throws
		/// Win32Exception.
		/// </summary>
		public static bool BindCertificate(IPAddress ipAddress, int port, byte[] hash)
		{
			var result = 0u;
			var pConfigInfo = IntPtr.Zero;

			try
			{
				using (ApiDriver driver = ApiDriver.Initialize())
				{
					if (driver != null)
					{
						IPEndPoint endPoint = new IPEndPoint(ipAddress, port);
						SocketAddress ipAddr = endPoint.Serialize();

						byte[] rawAddr = new byte[ipAddr.Size];
						GCHandle addrHandle = GCHandle.Alloc(rawAddr, GCHandleType.Pinned);

						for (int i = 0; i < ipAddr.Size; i++)
						{
							rawAddr[i] = ipAddr[i];
						}

						var key = new HttpApi.HTTP_SERVICE_CONFIG_SSL_KEY { pIpPort = addrHandle.AddrOfPinnedObject() };
						// The hash is pinned for the same reason as the address: the param struct
						// carries only its address into native code.
						var pinnedHash = GCHandle.Alloc(hash, GCHandleType.Pinned);
						// A fresh random AppId is generated on every call, so rebinding the same
						// endpoint records a different application id each time. Check mode 0
						// enables revocation checking, and the flag asks for client certificate
						// negotiation.
						var param = new HttpApi.HTTP_SERVICE_CONFIG_SSL_PARAM
						{
							AppId = Guid.NewGuid(),
							DefaultCertCheckMode = 0,
							DefaultFlags = HTTP_SERVICE_CONFIG_SSL_FLAG_NEGOTIATE_CLIENT_CERT,
							DefaultRevocationFreshnessTime = 0,
							DefaultRevocationUrlRetrievalTimeout = 0,
							pSslCertStoreName = StoreName.My.ToString(),
							pSslHash = pinnedHash.AddrOfPinnedObject(),
							SslHashLength = hash.Length
						};

						var newEntry = new HttpApi.HTTP_SERVICE_CONFIG_SSL_SET
						{
							KeyDesc = key,
							ParamDesc = param
						};

						pConfigInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(HTTP_SERVICE_CONFIG_SSL_SET)));
						Marshal.StructureToPtr(newEntry, pConfigInfo, false);

						// Succeeds only if no binding exists yet for the endpoint. Otherwise
						// ERROR_ALREADY_EXISTS leads to the delete-and-set sequence below.
						result = HttpSetServiceConfiguration(IntPtr.Zero,
							HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo,
							pConfigInfo,
							Marshal.SizeOf(newEntry),
							IntPtr.Zero);

						//Already exists --> update
						if (result == ErrorManager.ERROR_ALREADY_EXISTS)
						{
							result = HttpDeleteServiceConfiguration(IntPtr.Zero,
								HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo,
								pConfigInfo,
								Marshal.SizeOf(newEntry),
								IntPtr.Zero);

							if (result == 0)
							{
								result = HttpSetServiceConfiguration(IntPtr.Zero,
									HTTP_SERVICE_CONFIG_ID.HttpServiceConfigSSLCertInfo,
									pConfigInfo,
									Marshal.SizeOf(newEntry),
									IntPtr.Zero);
							}
						}
					}
				}
			}
			finally
			{

				if (pConfigInfo != IntPtr.Zero) Marshal.FreeCoTaskMem(pConfigInfo);
			}

			// The status here is whichever native call ran last: the first set, the delete, or the
			// second set.
			if (result != 0)
			{
				throw new Win32Exception(Convert.ToInt32(result));
			}

			return true;
		}
	}
}
