/*
 * Implements a per-call WCF service that exposes a token check, the notification mailbox as JSON
 * and paged thin-client group listings, which it forwards to the RemoteServer base class. A
 * separate static helper measures how many bytes a value takes once serialized. It either wraps
 * the value in a full SOAP message run through the NetTcp binary encoder, or writes only the body
 * as binary XML. Both measurements log the exception message and return -1 if anything throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using Brimelio.Manager.Remoting;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Server.Remoting {
    /// <summary>
    /// PerCall gives each request a fresh instance, so no per-client state survives between calls,
    /// while Multiple lets calls run concurrently.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple,
        IncludeExceptionDetailInFaults = true)]
    public class RemotePcServer : RemoteServer, IRemotePcServer {
        /// <summary>
        /// Returns true only for one fixed literal; null and any other string give false.
        /// </summary>
        public bool CheckToken(string token) {
            if (token == null)
                return false;
            if (token == "1234")
                return true;
            return false;
        }

         
        public string GetNotificationMailBox() {
            // Serializes the shared mailbox singleton on every call rather than caching the text.
            return NotificationMailBox.Instance.ToJson(); 
        }

        // v2 — paginated
        public new (List<ThinClient> items, int totalCount, int filteredCount, bool hasMore)
            ThinClient_GetGroupClientListPaginated(
                int grpid, int page, int pageSize,
                int? platformFilter = null, int? agentFilter = null, string sortBy = null,
                string sortDirection = null, string searchString = null)
                => base.ThinClient_GetGroupClientListPaginated(grpid, page, pageSize, platformFilter, agentFilter, sortBy, sortDirection, searchString);

        /// <summary>
        /// Forwards with a null search string to the overload above; tuple element names do not
        /// carry over, so its four results land here by position.
        /// </summary>
        public (List<ThinClient> Items, int TotalCount, int TotalPages, bool Success)
            ThinClient_GetGroupClientListPaginated(
                int grpid, int page, int pageSize,
                int? platformFilter = null, int? agentFilter = null, string sortBy = null,
                string sortDirection = null)
                => ThinClient_GetGroupClientListPaginated(grpid, page, pageSize, platformFilter, agentFilter, sortBy, sortDirection, null);

    }


    /// <summary>
    /// Message size estimation (works for input and output flows).
    /// Counts exactly the NetTcp binary-encoded Message (Envelope+Headers+Body) that goes on the wire.
    /// </summary>
    public static class NetTcpSizeEstimator {
        /// <summary>
        /// Computes wire size for a single message whose Body is <typeparamref name="T"/>.
        /// </summary>
        public static long GetBinaryMessageSize<T>(T body,
            string action = "urn:Action",
            XmlObjectSerializer serializer = null,
            MessageVersion version = null,
            CompressionFormat compression = CompressionFormat.None) {
            try {
                // Missing arguments fall back to SOAP 1.2 with WS-Addressing 1.0 and a
                // DataContractSerializer for the static type T.
                if (version == null) version = MessageVersion.Soap12WSAddressing10;
                if (serializer == null) serializer = new DataContractSerializer(typeof(T));

                using (var msg = Message.CreateMessage(version, action, body, serializer)) {
                    // The encoder applies the requested compression, so with Gzip or Deflate the
                    // result is the compressed byte count rather than the raw encoding.
                    var encFactory = new BinaryMessageEncodingBindingElement {
                        CompressionFormat = compression
                    }.CreateMessageEncoderFactory();

                    MessageEncoder encoder = encFactory.Encoder;
                    using (var ms = new MemoryStream()) {
                        encoder.WriteMessage(msg, ms);
                        // Length counts every byte the encoder wrote, covering the envelope,
                        // headers and body.
                        return ms.Length;
                    }
                }
            } catch (Exception ex) {
                ServerLog.LogError("NetTcpSizeEstimator.GetBinaryMessageSize() failed: {0}", ex.Message);
                // -1 marks failure, since a real encoded size is never negative.
                return -1;
            }
        }

        /// <summary>
        /// Quick approximation of body-only payload (ignores SOAP/WS-Addressing headers).
        /// </summary>
        public static long GetBodyPayloadSize<T>(T body, XmlObjectSerializer serializer = null) {
            try {
                if (serializer == null) serializer = new DataContractSerializer(typeof(T));
                using (var ms = new MemoryStream())
                using (var xw = XmlDictionaryWriter.CreateBinaryWriter(ms)) {
                    serializer.WriteObject(xw, body);
                    // Flush pushes any buffered binary XML into the stream so that the length read
                    // next is complete.
                    xw.Flush();
                    return ms.Length; // binary XML size
                }
            } catch (Exception ex) {
                ServerLog.LogError("NetTcpSizeEstimator.GetBodyPayloadSize() failed: {0}", ex.Message);
                return -1;
            }
        }
    }
}
