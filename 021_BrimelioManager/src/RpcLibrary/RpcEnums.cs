/*
 * Typed enumerations named after Windows RPC constants for binding options, protection levels and
 * protocol sequences. Three of the four use uint as their underlying type, while RpcProtseq keeps
 * int.
 */
namespace Brimelio.Manager.RpcLibrary
{
	public enum RpcBindingOption : uint
	{
		RPC_C_OPT_TRANS_SEND_BUFFER_SIZE = 5,
		RPC_C_OPT_CALL_TIMEOUT = 12,
		RPC_C_OPT_DONT_LINGER = 13,
		RPC_C_OPT_TRUST_PEER = 14,
		RPC_C_OPT_ASYNC_BLOCK = 15,
		RPC_C_OPT_OPTIMIZE_TIME = 16,
		RPC_C_OPT_MAX_OPTIONS = 17
	}

	public enum RpcProtectionLevel : uint
	{
		RPC_C_PROTECT_LEVEL_DEFAULT = 0,
		RPC_C_PROTECT_LEVEL_NONE = 1,
		RPC_C_PROTECT_LEVEL_CONNECT = 2,
		RPC_C_PROTECT_LEVEL_CALL = 3,
		RPC_C_PROTECT_LEVEL_PKT = 4,
		RPC_C_PROTECT_LEVEL_PKT_INTEGRITY = 5,
		RPC_C_PROTECT_LEVEL_PKT_PRIVACY = 6
	}

	public enum RpcProtoseqType : uint
	{
		TCP = 0x01,
		NMP = 0x02,
		LRPC = 0x03,
		HTTP = 0x04
	}

	/// <summary>
	/// No initializers, so values count from zero in declaration order: ncacn_ip_tcp is 3 and
	/// ncalrpc is 13.
	/// </summary>
	public enum RpcProtseq
	{
		ncacn_nb_tcp,
		ncacn_nb_ipx,
		ncacn_nb_nb,
		ncacn_ip_tcp,
		ncacn_np,
		ncacn_spx,
		ncacn_dnet_nsp,
		ncacn_at_dsp,
		ncacn_vns_spp,
		ncadg_ip_udp,
		ncadg_ipx,
		ncadg_mq,
		ncacn_http,
		ncalrpc
	}
}
