/*
 * Encodes and decodes the DHCP option area of a boot-server packet, including PXE sub-options
 * carried inside option 43. Options are held as raw tag-length-value bytes in two buffers, one for
 * top-level options and one for vendor sub-options, while the public fields mirror the decoded
 * values of the tags the code recognizes. The AddOption and AddVendorOption overloads append to
 * these buffers and update the matching field, and Parse and ParseVendorOptions walk received
 * bytes to fill both the buffers and the fields. GetBytes then rebuilds the option area by
 * wrapping the vendor buffer as option 43 and closing with an end tag, and Length predicts that
 * size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.BootServer
{
    /// <summary>
    /// An instance is built empty for an outgoing reply or through Parse for an incoming request,
    /// and it keeps both the encoded bytes and the decoded fields side by side.
    /// </summary>
    public class DhcpOptions
    {
        #region Constants
        /// <summary>
        /// Values 1 to 12 are treated as PXE sub-option codes only inside option 43, by
        /// AddVendorOption and ParseVendorOptions, while the other values are top-level DHCP
        /// options; 0 and 255 serve as pad and end markers at both levels.
        /// </summary>
        public enum Type : byte
        {
            PXE_PAD = 0,                          // Option pad
            PXE_MTFTP_IP = 1,                     // PXE_MTFTP_IP - IP address
            PXE_MTFTP_CPORT = 2,                  // PXE_MTFTP_CPORT - UDP port number
            PXE_MTFTP_SPORT = 3,                  // PXE_MTFTP_SPORT - UDP port number
            PXE_MTFTP_TMOUT = 4,                  // PXE_MTFTP_TMOUT - Timeout value (seconds)
            PXE_MTFTP_DELAY = 5,                  // PXE_MTFTP_DELAY - Delay value (seconds)
            PXE_DISCOVERY_CONTROL = 6,            // PXE_DISCOVERY_CONTROL - Control value
            DISCOVERY_MCAST_ADDR = 7,             // Discovery Multicast Address - IP address
            PXE_BOOT_SERVERS = 8,                 // PXE_BOOT_SERVERS - List of servers
            PXE_BOOT_MENU = 9,                    // PXE_BOOT_MENU - Boot menu entries
            PXE_MENU_PROMPT = 10,                 // PXE_MENU_PROMPT - Menu prompt
            PXE_MCAST_ADDRS_ALLOC = 11,           // PXE_MCAST_ADDRS_ALLOC - IP multicast addresses to be allocated by BINL
            PXE_CREDENTIAL_TYPES = 12,            // PXE_CREDENTIAL_TYPES - Credential types list
            VENDOR_OPTIONS = 43,                  // PXE_VENDOR_OPTIONS - PXE Vendor Options
            MESSAGE_TYPE = 53,                    // Message Type
            SERVER_ID = 54,                       // Server Identifier
            PARAMETER_REQUEST_LIST = 55,          // Parameter Request List - Requested option tags
            MESSAGE_LENGTH = 57,                  // Message Length
            CLASS_IDENTIFIER = 60,                // Class Identifier
            CLIENT_MACHINE_IDENTIFIER = 61,       // Client Machine Identifier
            BOOTFILE = 67,                        // Bootfile Name
            PXE_BOOT_ITEM = 71,                   // PXE_BOOT_ITEM
            CLIENT_SYSTEM_ARCHITECTURE = 93,      // Client System Architecture (2 bytes - All values between 0 and 65534 are acceptable)
            CLIENT_NETWORK_INTERFACE_IDENTIFIER = 94, // Client Network Interface Identifier (3 bytes) - Represents the version of the Universal Network Device Interface (UNDI). Major.Minor
            CLIENT_UUID = 97,                     // Client Unique Identifier (UUID), Globally Unique ID
            PXE_END = 255                         // End Option
        }

        /// <summary>
        /// Architecture codes as carried in option 93; client_arch keeps the raw 16-bit value and
        /// is not converted to this type here.
        /// </summary>
        public enum ClientArchitecture : byte
        {
            Intel_x86PC = 0,
            NEC_PC98 = 1,
            EFI_Itanium = 2,
            DEC_Alpha = 3,
            Arc_x86 = 4,
            Intel_Lean_Client = 5,
            EFI_IA32 = 6,
            EFI_BC = 7,         // (EBC)
            EFI_Xscale = 8,
            EFI_x86_64 = 9
        };
        #endregion

        /// <summary>
        /// Encoded top-level options in the order they were added or parsed, each as tag, length
        /// and value, without option 43 and without the end tag; GetBytes and Length add both of
        /// those.
        /// </summary>
        private ByteBuffer _buffer = new ByteBuffer();
        /// <summary>
        /// Encoded PXE sub-options only, without the option 43 tag, its length byte or its end
        /// marker.
        /// </summary>
        private ByteBuffer _vendor_options = new ByteBuffer();
        /// <summary>
        /// Decoded values, where IPAddress.Any, zero and empty arrays mean the option was not seen;
        /// ShowOptions relies on these defaults to skip vendor entries.
        /// </summary>
        public IPAddress mtftp_ip = IPAddress.Any;
        public ushort mtftp_cport;
        public ushort mtftp_sport;
        public byte mtftp_tmout;
        public byte mtftp_delay;
        public byte pxe_disc_ctrl;
        public byte[] boot_servers = new byte[] { };
        public byte[] boot_menu = new byte[] { };
        public byte[] menu_prompt = new byte[] { };
        public DHCP.MessageType message_type;
        public IPAddress server_id = IPAddress.Any;
        public ushort message_length;
        public string class_id = string.Empty;
        public byte[] client_uuid = new byte[] { };
        public string bootfile = string.Empty;
        public ushort client_arch;
        public byte[] client_net_type = new byte[] { };
        public uint server_type;
        /// <summary>
        /// Length byte of a received option 43, set only by ParseVendorOptions; it is shown in the
        /// log and plays no part in encoding.
        /// </summary>
        public byte vendor_options_size;

        #region Properties
        /// <summary>
        /// Formats the UUID as hex groups of 4, 2, 2, 2 and all remaining bytes, joined by dashes.
        /// Returns an empty string when client_uuid is null or shorter than 16 bytes.
        /// </summary>
        public string GetClientUuidString()
        {
            StringBuilder sb = new StringBuilder();
            int count = 0;
            if (client_uuid != null
                && client_uuid.Length >= 16)
            {
                ByteBuffer uuid = new ByteBuffer(client_uuid);
                // Only a 17-byte value with a zero first byte is trimmed, so a 17-byte value
                // starting with any other byte keeps it, and its last group then holds 7 bytes.
                if (uuid.Count == 17
                    && uuid[0] == 0)
                {
                    // This is the starting byte in some uuids.
                    uuid.RemoveAt(0);
                }

                sb.Append(ByteBuffer.ByteArrayToHexString(uuid.ToArray(count, 4)));
                count += 4;
                for (int i = 0; i < 3; i++)
                {
                    sb.AppendFormat("-{0}", ByteBuffer.ByteArrayToHexString(uuid.ToArray(count, 2)));
                    count += 2;
                }

                // Takes every byte from count to the end, which is 6 bytes for a 16-byte UUID,
                // since 4 + 2 + 2 + 2 come before it.
                sb.AppendFormat("-{0}", ByteBuffer.ByteArrayToHexString(uuid.ToArray(count)));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Size in bytes of what GetBytes returns. Example: top-level bytes [53, 1, 2] and vendor
        /// bytes [6, 1, 8] give 3 + 1 + 3 + 3 = 10.
        /// </summary>
        public int Length
        {
            get
            {
                int options_count = _buffer.Count;
                // With no top-level option the result is 0 even when vendor options exist;
                // DhcpPacket uses this value to decide whether to write the option area at all.
                if ((options_count) < 1)
                    return 0;
                options_count++; // end tag
                if (_vendor_options.Count > 0)
                {
                    // +1 for type byte, +1 for length, +1 for option tag
                    options_count += _vendor_options.Count + 3;
                }
                return options_count;
            }
        }
        #endregion

        /// <summary>
        /// Empties both buffers but leaves the decoded fields untouched, so a later ShowOptions
        /// still reports the old values.
        /// </summary>
        public void Clear()
        {
            _buffer.Clear();
            _vendor_options.Clear();
        }

        #region Building Options
        /// <summary>
        /// Appends the bytes unchecked; Parse uses it to keep each received option as it arrived,
        /// so callers must pass complete tag-length-value runs.
        /// </summary>
        public void AddDataRange(IEnumerable<byte> collection)
        {
            _buffer.AddRange(collection);
        }

        /// <summary>
        /// Writes a one-byte option as tag, 1, value; for MESSAGE_TYPE it also records the type so
        /// it can be read back and logged.
        /// </summary>
        public void AddOption(Type tag, byte data)
        {
            _buffer.Add((byte)tag);
            _buffer.Add(1);
            _buffer.Add(data);
            if (tag == Type.MESSAGE_TYPE)
            {
                message_type = (DHCP.MessageType)data;
            }
        }
        /// <summary>
        /// The value is converted to network byte order, so it goes out high byte first on any
        /// host.
        /// </summary>
        public void AddOption(Type tag, ushort data)
        {
            AddOption(tag, BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)data)));
        }
        /// <summary>
        /// Same as the ushort form but four bytes, high byte first: 0x00010203 is written as 00 01
        /// 02 03.
        /// </summary>
        public void AddOption(Type tag, uint data)
        {
            AddOption(tag, BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)data)));
        }
        /// <summary>
        /// Null or empty data adds nothing. The length is stored in a single byte, so data has to
        /// fit in 255 bytes.
        /// </summary>
        public void AddOption(Type tag, byte[] data)
        {
            if (data == null || data.Length < 1)
                return;

            _buffer.Add((byte)tag);
            _buffer.Add((byte)data.Length);
            _buffer.AddBytes(data);

            // After encoding, tags with a known meaning also update their field; the tags listed
            // first, and any tag not named at all, are only encoded.
            switch (tag)
            {
                case Type.PARAMETER_REQUEST_LIST:
                case (Type)56: // DHCP Maximum Message Size  (2.5)
                case (Type)58: // DHCP Renewal (T1) Time Value (2.7)
                case (Type)59: // DHCP Rebinding (T2) Time Value (2.8)
                case (Type)95: // LDAP - Lightweight Directory Access Protocol (2.10)
                case (Type)96: // Client Last Transaction Time (2.11)
                    return;
                case Type.SERVER_ID:
                    server_id = DHCP.BytesToIPAddress(data);
                    break;
                case Type.MESSAGE_LENGTH:
                    // Reads the first two bytes in network order, so 05 DC gives 1500.
                    message_length = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 0));
                    break;
                case Type.CLASS_IDENTIFIER:
                    class_id = Encoding.ASCII.GetString(data);
                    break;
                case Type.CLIENT_MACHINE_IDENTIFIER:
                case Type.CLIENT_UUID:
                    // Options 61 and 97 share client_uuid, so whichever is added last wins.
                    client_uuid = data;
                    break;
                // Reads network byte order, as Parse does with the byte-order flag set.
                case Type.CLIENT_SYSTEM_ARCHITECTURE:
                    client_arch = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, 0));
                    break;
                case Type.CLIENT_NETWORK_INTERFACE_IDENTIFIER:
                    client_net_type = data;
                    break;
            }
        }
        /// <summary>
        /// Wraps the byte in a one-element array and defers to the array form.
        /// </summary>
        public void AddVendorOption(Type tag, byte data)
        {
            AddVendorOption(tag, new byte[] { data });
        }

        /// <summary>
        /// Builds the body of option 43 the same way AddOption builds top-level options, with the
        /// same empty-data rule, and sets the decoded PXE field for each known sub-option tag.
        /// </summary>
        public void AddVendorOption(Type tag, byte[] data)
        {
            if (data == null || data.Length < 1)
                return;

            _vendor_options.Add((byte)tag);
            _vendor_options.Add((byte)data.Length);
            _vendor_options.AddBytes(data);

            switch (tag)
            {
                case Type.DISCOVERY_MCAST_ADDR:
                    break;// not used.
                case Type.PXE_MTFTP_IP:
                    mtftp_ip = DHCP.BytesToIPAddress(data);
                    break;
                case Type.PXE_MTFTP_CPORT:
                    // Ports and the boot item are read with BitConverter, so they take the byte
                    // order of the host.
                    mtftp_cport = BitConverter.ToUInt16(data, 0);
                    break;
                case Type.PXE_MTFTP_SPORT:
                    mtftp_sport = BitConverter.ToUInt16(data, 0);
                    break;
                case Type.PXE_MTFTP_TMOUT:
                    mtftp_tmout = data[0];
                    break;
                case Type.PXE_MTFTP_DELAY:
                    mtftp_delay = data[0];
                    break;
                case Type.PXE_DISCOVERY_CONTROL:
                    pxe_disc_ctrl = data[0];
                    break;
                case Type.PXE_BOOT_SERVERS:
                    boot_servers = data;
                    break;
                case Type.PXE_BOOT_MENU:
                    boot_menu = data;
                    break;
                case Type.PXE_MENU_PROMPT:
                    menu_prompt = data;
                    break;
                case Type.PXE_BOOT_ITEM:
                    server_type = BitConverter.ToUInt32(data, 0);
                    break;
            }
        }

        private void AddEndTag()
        {
            _buffer.Add((byte)Type.PXE_END);
        }
        #endregion

        #region Display
        /// <summary>
        /// Builds a multi-line summary of the decoded fields and writes it to the debug log; vendor
        /// entries appear only when the vendor buffer is not empty, and each numeric or address
        /// entry only when it differs from its default.
        /// </summary>
        public void ShowOptions()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("\n     MESSAGE_TYPE: {0}", message_type);
            if (server_id != null)
                sb.AppendFormat("\n     SERVER_ID: {0}", server_id);
            sb.AppendFormat("\n     MESSAGE_LENGTH: {0}", message_length);
            sb.AppendFormat("\n     CLASS_ID: {0}", class_id);
            sb.AppendFormat("\n     CLIENT_UUID: {0}", GetClientUuidString());

            if (bootfile.IsEmpty() == false)
                sb.AppendFormat("\n     BOOTFILE: {0}", bootfile);

            sb.AppendFormat("\n     CLIENT_ARCHITECTURE: {0}", client_arch);
            sb.AppendFormat("\n     SERVER_TYPE: {0}", server_type);
            sb.AppendFormat("\n     VENDOR_OPTIONS Size: {0}", vendor_options_size);
            if (_vendor_options.Count > 0)
            {
                sb.Append("\n     VENDOR_OPTIONS: ");
                if (mtftp_ip.Equals(IPAddress.Any) == false)
                    sb.AppendFormat("\n        PXE_MTFTP_IP: {0}", mtftp_ip);
                if (mtftp_cport > 0)
                    sb.AppendFormat("\n        PXE_MTFTP_CPORT: {0}", mtftp_cport);
                if (mtftp_sport > 0)
                    sb.AppendFormat("\n        PXE_MTFTP_SPORT: {0}", mtftp_sport);
                if (mtftp_tmout > 0)
                    sb.AppendFormat("\n        PXE_MTFTP_TMOUT: {0}", mtftp_tmout);
                if (mtftp_delay > 0)
                    sb.AppendFormat("\n        PXE_MTFTP_DELAY: {0}", mtftp_delay);
                if (pxe_disc_ctrl > 0)
                    sb.AppendFormat("\n        PXE_DISCOVERY_CONTROL: {0}", pxe_disc_ctrl);
                if (boot_servers != null)
                    sb.AppendFormat("\n        BOOT_SERVERS: {0}", BitConverter.ToString(boot_servers));
                if (boot_menu != null)
                    sb.AppendFormat("\n        BOOT_MENU: {0}", BitConverter.ToString(boot_menu));
                if (menu_prompt != null)
                    sb.AppendFormat("\n        MENU_PROMPT: {0}", Encoding.ASCII.GetString(menu_prompt));
                if (server_type > 0)
                    sb.AppendFormat("\n        SERVER_TYPE: {0}", server_type);
            }
            BootServerLog.LogDebug(sb.ToString());
        }
        #endregion

        /// <summary>
        /// Example: top-level bytes [53, 1, 5] and vendor bytes [6, 1, 8] produce [53, 1, 5, 43, 3,
        /// 6, 1, 8, 255, 255], which matches Length.
        /// </summary>
        public byte[] GetBytes()
        {
            ByteBuffer data;

            data = new ByteBuffer(_buffer);
            if (_vendor_options.Count > 0)
            {
                // DHCP 43 Vendor extensions
                data.Add((byte)Type.VENDOR_OPTIONS);
                // The length counts only the sub-options, not the inner end marker appended after
                // them.
                data.Add((byte)_vendor_options.Count);
                data.AddRange(_vendor_options);
                data.Add((byte)Type.PXE_END);
            }

            // end option
            data.Add((byte)Type.PXE_END);

            return data.ToArray();
        }

        #region Parse Options
        /// <summary>
        /// Decodes the option 43 run that Parse hands over, tag and length included. It stores the
        /// length byte in vendor_options_size, then walks sub-options until an end tag or the end
        /// of the data, setting PXE fields and copying each sub-option into _vendor_options so
        /// GetBytes can send it back. On any exception it empties _vendor_options, logs and returns
        /// false, and fields set before the failure keep their values.
        /// </summary>
        public bool ParseVendorOptions(IEnumerable<byte> collection)
        {
            ByteBuffer data = new ByteBuffer(collection);
            Type option = Type.PXE_PAD;
            int vo_length = 0;
            int index = 0;

            int i;

            try
            {
                Logging.BootServerLog.LogDebug("Vendor Options: {0}",
                    BitConverter.ToString(data.ToArray()));

                // 43 06 01 04 00 00 44 43

                if (Type.VENDOR_OPTIONS != (Type)data[index]
                && data.Count <= 1)
                {
                    return false;
                }

                // VENDOR_OPTIONS

                // skip VENDOR_OPTIONS tag
                i = 1;

                // Reads the length byte after the tag; a length of 0 makes this return false
                // before anything is stored.
                if (i > (vo_length = data[++index]))
                {
                    return false;
                }
                vendor_options_size = (byte)vo_length;

                index++;
                // Bounded by the data count rather than by the declared length; Parse passes
                // exactly the tag, the length and that many bytes, so the two limits agree there.
                while (index < data.Count)
                {
                    option = (Type)data[index];
                    if (option.Equals(Type.PXE_END))
                        break;
                    // Pad is a single byte and has no length field.
                    if (option.Equals(Type.PXE_PAD))
                    {
                        index++;
                        continue;
                    }

                    // Each sub-option is read as tag, length and value; an index or length that
                    // runs past the data throws, which lands in the catch.
                    vo_length = data[index + 1];
                    switch (option)
                    {
						case Type.PXE_BOOT_ITEM:
							server_type = BitConverter.ToUInt32(data.ToArray(index + 2, vo_length), 0);
							break;
						case Type.DISCOVERY_MCAST_ADDR:
                            break;// not used.
                        case Type.PXE_MTFTP_IP:
                            mtftp_ip = DHCP.BytesToIPAddress(data.ToArray(index + 2, vo_length));
                            break;
                        case Type.PXE_MTFTP_CPORT:
                            mtftp_cport = BitConverter.ToUInt16(data.ToArray(index + 2, vo_length), 0);
                            break;
                        case Type.PXE_MTFTP_SPORT:
                            mtftp_sport = BitConverter.ToUInt16(data.ToArray(index + 2, vo_length), 0);
                            break;
                        case Type.PXE_MTFTP_TMOUT:
                            mtftp_tmout = data[index + 2];
                            break;
                        case Type.PXE_MTFTP_DELAY:
                            mtftp_delay = data[index + 2];
                            break;
                        case Type.PXE_DISCOVERY_CONTROL:
                            pxe_disc_ctrl = data[index + 2];
                            break;
                        case Type.PXE_BOOT_SERVERS:
                            boot_servers = data.ToArray(index + 2, vo_length);
                            break;
                        case Type.PXE_BOOT_MENU:
                            boot_menu = data.ToArray(index + 2, vo_length);
                            break;
                        case Type.PXE_MENU_PROMPT:
                            menu_prompt = data.ToArray(index + 2, vo_length);
                            break;
                    }
                    // Copies tag, length and value together, so [6, 1, 8] is stored as three bytes
                    // and the next sub-option starts right after them.
                    _vendor_options.AddRange(data.GetRange(index, vo_length + 2));
                    index += (vo_length + 2);
                }
            }
            catch (Exception e)
            {
                _vendor_options.Clear();
                Logging.BootServerLog.LogException(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Walks the top-level options, filling the decoded fields and keeping each option's bytes
        /// in _buffer, except option 43, which goes to ParseVendorOptions instead. Returns null
        /// when any read runs past the data or otherwise throws.
        /// </summary>
        public static DhcpOptions Parse(byte[] data, int index)
        {
            DhcpOptions options = new DhcpOptions();
            ByteBuffer bytes = new ByteBuffer(data, index);

            Type option = Type.PXE_PAD;
            int option_length = 0;

            try
            {
                // Pad advances one byte, end stops the walk, and every other tag is read as tag,
                // length and value, so the next tag sits at i + length + 2.
                for (int i = 0; i < bytes.Count;)
                {
                    option = (Type)bytes[i];
                    if (option.Equals(Type.PXE_END))
                        break;
                    if (option.Equals(Type.PXE_PAD))
                    {
                        i++;
                        continue;
                    }

                    option_length = bytes[i + 1];
                    switch (option)
                    {
                        case Type.VENDOR_OPTIONS:
                            // continue skips AddDataRange, so option 43 exists only in
                            // _vendor_options and GetBytes writes it once; the result of
                            // ParseVendorOptions is ignored.
                            options.ParseVendorOptions(bytes.GetRange(i, option_length + 2));
                            i += (option_length + 2);
                            continue;
                        case Type.MESSAGE_TYPE:
                            options.message_type = (DHCP.MessageType)bytes[i + 2];
                            break;
                        case Type.SERVER_ID:
                            options.server_id = DHCP.BytesToIPAddress(bytes.ToArray(i + 2, option_length));
                            break;
                        case Type.MESSAGE_LENGTH:
                            // Read with the byte-order flag set, matching the network order used
                            // by the AddOption paths.
                            options.message_length = BitConverter.ToUInt16(bytes.ToArray(i + 2, option_length, true), 0);
                            break;
                        case Type.CLASS_IDENTIFIER:
                            options.class_id = Encoding.ASCII.GetString(bytes.ToArray(i + 2, option_length));
                            break;
                        case Type.CLIENT_MACHINE_IDENTIFIER:
                        case Type.CLIENT_UUID:
                            options.client_uuid = bytes.ToArray(i + 2, option_length);
                            break;
                        case Type.BOOTFILE:
                            // Bootfile is decoded only here; the AddOption overloads do not set
                            // this field.
                            options.bootfile = Encoding.ASCII.GetString(bytes.ToArray(i + 2, option_length));
                            break;
                        case Type.CLIENT_SYSTEM_ARCHITECTURE:
                            options.client_arch = BitConverter.ToUInt16(bytes.ToArray(i + 2, option_length, true), 0);
                            break;
                        case Type.CLIENT_NETWORK_INTERFACE_IDENTIFIER:
                            options.client_net_type = bytes.ToArray(i + 2, option_length);
                            break;
                    }
                    // Every option, known or not, is kept byte for byte, so GetBytes on a parsed
                    // object echoes the received options followed by an end tag.
                    options.AddDataRange(bytes.GetRange(i, option_length + 2));
                    i += (option_length + 2);
                }
                return options;
            }
            catch
            {
                return null;
            }
        }

        public static DhcpOptions Parse(byte[] data)
        {
            return Parse(data, 0);
        }
        #endregion
    }
}
