using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace PelteVel;

public partial class TalvaFen : IDisposable
{
	protected unsafe CRennodorRemote* _pRemote;

	protected int _lError;

	protected string _sRemoteAddress;

	protected bool _bConnected;

	protected bool _bAuthorized;

	public uint MgrID => Module1.MgrId;

	public uint AgentRPCPort => Module1.AgentRpcPort;

	public string RemoteAddress => _sRemoteAddress;

	public bool Connected
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return _bConnected;
		}
	}

	public bool Authorized
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return _bAuthorized;
		}
	}

	public int LastError => _lError;

	/// <summary>
	/// Stores the settings in shared static state, so they apply to every connection created later;
	/// always returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool InitPelteVel(uint dwMgrId, uint dwAgentRpcPort, uint dwRpcTimeout)
	{
		Module1.MgrId = dwMgrId;
		Module1.AgentRpcPort = dwAgentRpcPort;
		Module1.RpcTimeout = dwRpcTimeout;
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public static bool InitPelteVel(uint dwMgrId, uint dwAgentRpcPort)
	{
		Module1.MgrId = dwMgrId;
		Module1.AgentRpcPort = dwAgentRpcPort;
		// The default RPC timeout is 20000, used when none is given.
		Module1.RpcTimeout = 20000u;
		return true;
	}

	/// <summary>
	/// Returns null for an empty address; a failed connect throws a Win32Exception instead of
	/// returning null.
	/// </summary>
	public static TalvaFen Instance(string sRemoteAddress, uint dwTimeout)
	{
		if (string.IsNullOrEmpty(sRemoteAddress))
		{
			return null;
		}
		TalvaFen talvaFen = new TalvaFen(sRemoteAddress, "", "");
		talvaFen.OpenConnection(dwTimeout);
		return talvaFen;
	}

	public static TalvaFen Instance(string sRemoteAddress)
	{
		if (string.IsNullOrEmpty(sRemoteAddress))
		{
			return null;
		}
		TalvaFen talvaFen = new TalvaFen(sRemoteAddress, "", "");
		talvaFen.OpenConnection();
		return talvaFen;
	}

	/// <summary>
	/// The finalizer takes the same release path as disposal, so the native remote object is freed
	/// even when Dispose is never called.
	/// </summary>
	~TalvaFen()
	{
		Dispose(false);
	}

	private unsafe void ReleaseRemote()
	{
		CloseConnection();
		CRennodorRemote* remote = _pRemote;
		if (remote != null)
		{
			Module1.UninitializeRemote(remote);
			Module1.delete(remote);
		}
		_pRemote = null;
	}

	/// <summary>
	/// Does nothing when already connected; the authorization state is read even when the connect
	/// fails.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool OpenConnection(uint dwTimeout)
	{
		if (_bConnected)
		{
			return true;
		}
		bool result = (_bConnected = Module1.ConnectRemote(_pRemote, dwTimeout));
		_bAuthorized = Module1.IsRemoteAuthorized(_pRemote);
		if (!result)
		{
			// The native error code is kept in LastError and also raised as a Win32Exception.
			int errorCode = (_lError = Module1.GetRemoteLastError(_pRemote));
			throw new Win32Exception(errorCode);
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool OpenConnection()
	{
		if (_bConnected)
		{
			return true;
		}
		bool result = (_bConnected = Module1.ConnectRemote(_pRemote));
		_bAuthorized = Module1.IsRemoteAuthorized(_pRemote);
		if (!result)
		{
			int errorCode = (_lError = Module1.GetRemoteLastError(_pRemote));
			throw new Win32Exception(errorCode);
		}
		return result;
	}

	/// <summary>
	/// Skipped when neither flag is set; both flags are cleared even if the disconnect fails, and
	/// only the error code records the failure.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool CloseConnection()
	{
		if (!_bConnected && !_bAuthorized)
		{
			return true;
		}
		bool num = Module1.DisconnectRemote(_pRemote);
		if (!num)
		{
			_lError = Module1.GetRemoteLastError(_pRemote);
		}
		_bConnected = false;
		_bAuthorized = false;
		return num;
	}

	/// <summary>
	/// Keys that are still open are closed remotely before the list is emptied, so their native
	/// handles are not leaked.
	/// </summary>
	public void RegKeyListFree(ArrayList keyList)
	{
		if (keyList.Count != 0)
		{
			IEnumerator enumerator = keyList.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					RemoteRegistryKey remoteRegistryKey = (RemoteRegistryKey)enumerator.Current;
					if (remoteRegistryKey.Opened)
					{
						CloseRegKey(remoteRegistryKey);
					}
				}
			}
			finally
			{
				(enumerator as IDisposable)?.Dispose();
			}
			keyList.Clear();
		}
	}

	/// <summary>
	/// Each value is disposed, which zeroes its data bytes, and then the list is emptied; null
	/// entries are skipped.
	/// </summary>
	public void RegValueListFree(ArrayList valueList)
	{
		if (valueList.Count != 0)
		{
			IEnumerator enumerator = valueList.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					RemoteRegistryValue remoteRegistryValue = (RemoteRegistryValue)enumerator.Current;
					remoteRegistryValue?.Dispose();
				}
			}
			finally
			{
				(enumerator as IDisposable)?.Dispose();
			}
			valueList.Clear();
		}
	}

	public void UserListFree(ArrayList userList)
	{
		if (userList.Count != 0)
		{
			IEnumerator enumerator = userList.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					RemoteUserInfo remoteUserInfo = (RemoteUserInfo)enumerator.Current;
					remoteUserInfo?.Dispose();
				}
			}
			finally
			{
				(enumerator as IDisposable)?.Dispose();
			}
			userList.Clear();
		}
	}

	public void GroupListFree(ArrayList groupList)
	{
		if (groupList.Count != 0)
		{
			IEnumerator enumerator = groupList.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					RemoteGroupInfo remoteGroupInfo = (RemoteGroupInfo)enumerator.Current;
					remoteGroupInfo?.Dispose();
				}
			}
			finally
			{
				(enumerator as IDisposable)?.Dispose();
			}
			groupList.Clear();
		}
	}

	public RemoteRegistryKey OpenRegKey(string sKeyPath)
	{
		return OpenRegKey(sKeyPath, bKeepKeyOpen: false);
	}

	public RemoteRegistryKey OpenRegSubKey(RemoteRegistryKey parentKey, string sSubKey)
	{
		return OpenRegSubKey(parentKey, sSubKey, bKeepKeyOpen: false);
	}

	/// <summary>
	/// Returns null when the key cannot be opened or queried; the key stays open only when
	/// bKeepKeyOpen is true.
	/// </summary>
	public RemoteRegistryKey QueryRegKeyInfo(string sKeyPath, [MarshalAs(UnmanagedType.U1)] bool bKeepKeyOpen)
	{
		RemoteRegistryKey remoteRegistryKey = OpenRegKey(sKeyPath);
		if (remoteRegistryKey == null)
		{
			return null;
		}
		if (!QueryRegKeyInfo(remoteRegistryKey))
		{
			CloseRegKey(remoteRegistryKey);
			// Clearing drops the handle pointer after the close, so Opened reports false.
			remoteRegistryKey.Clear();
			return null;
		}
		if (!bKeepKeyOpen)
		{
			CloseRegKey(remoteRegistryKey);
		}
		return remoteRegistryKey;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool QueryRegKeyInfo(RemoteRegistryKey remKey)
	{
		return QueryRegKeyInfo(remKey, null, null, null, null, null, null, null);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool GetFile(string sRemoteFile, string sLocalFile, [MarshalAs(UnmanagedType.U1)] bool bAsUser)
	{
		// 65535 is the value passed on when the caller gives none.
		return GetFile(sRemoteFile, sLocalFile, bAsUser, 65535u);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool SendFile(string sLocalFile, string sRemoteFile, [MarshalAs(UnmanagedType.U1)] bool bOverwrite, [MarshalAs(UnmanagedType.U1)] bool bAsUser)
	{
		return SendFile(sLocalFile, sRemoteFile, bOverwrite, bAsUser, 65535u);
	}

	/// <summary>
	/// Both paths close the connection and free the native remote object, then null the pointer so
	/// a second call skips the free.
	/// </summary>
	protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
	{
		if (bDisposing)
		{
			CloseConnection();
			CRennodorRemote* remote = _pRemote;
			if (remote != null)
			{
				Module1.UninitializeRemote(remote);
				Module1.delete(remote);
			}
			_pRemote = null;
			return;
		}
		ReleaseRemote();
	}

	public void Dispose()
	{
		Dispose(bDisposing: true);
		GC.SuppressFinalize(this);
	}
}
