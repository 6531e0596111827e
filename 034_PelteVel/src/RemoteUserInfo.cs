using System.Runtime.InteropServices;

namespace PelteVel;

/// <summary>
/// A remote user account with its privilege level and SID string.
/// </summary>
public class RemoteUserInfo : RemoteDataObject
{
	protected uint _dwUserPriv;

	protected string _sSid;

	public uint Priv
	{
		get
		{
			return _dwUserPriv;
		}
		set
		{
			_dwUserPriv = value;
		}
	}

	public string SID
	{
		get
		{
			return _sSid;
		}
		set
		{
			_sSid = value;
		}
	}

	/// <summary>
	/// Called only on explicit disposal; the base class then blanks the name.
	/// </summary>
	private void ClearUserInfo()
	{
		_dwUserPriv = 0u;
		_sSid = "";
	}

	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
	{
		if (bDisposing)
		{
			try
			{
				ClearUserInfo();
			}
			finally
			{
				base.Dispose(true);
			}
		}
		else
		{
			base.Dispose(false);
		}
	}
}
