using System;
using System.Runtime.InteropServices;

namespace PelteVel;

/// <summary>
/// Base for all remote data objects; disposing blanks the name, so a disposed object keeps an empty
/// Name rather than null.
/// </summary>
public class RemoteDataObject : IDisposable
{
	protected string _sName;

	public string Name
	{
		get
		{
			return _sName;
		}
		set
		{
			_sName = value;
		}
	}

	public RemoteDataObject(string sName)
	{
		_sName = sName;
	}

	public RemoteDataObject()
	{
	}

	public void Clear()
	{
		_sName = "";
	}

	/// <summary>
	/// Derived classes clear their own fields first and then call this with true.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
	{
		if (bDisposing)
		{
			_sName = "";
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
