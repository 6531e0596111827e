using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Win32;

namespace PelteVel;

/// <summary>
/// A registry key on the remote agent; KeyContext holds the native handle and is null while the key
/// is closed.
/// </summary>
public class RemoteRegistryKey : RemoteDataObject
{
	protected RemoteRegistryKey _parent;

	protected unsafe void* _hKeyContext;

	protected int _nSubKeys;

	protected int _nValues;

	protected System.Runtime.InteropServices.ComTypes.FILETIME _ftLastWrite;

	public unsafe bool Opened
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			int num;
			if (_hKeyContext != null)
			{
				num = 1;
			}
			else
			{
				num = 0;
			}
			return num != 0;
		}
	}

	public RemoteRegistryKey ParentKey
	{
		get
		{
			return _parent;
		}
		set
		{
			_parent = value;
		}
	}

	public int SubKeyCount
	{
		get
		{
			return _nSubKeys;
		}
		set
		{
			_nSubKeys = value;
		}
	}

	public int ValueCount
	{
		get
		{
			return _nValues;
		}
		set
		{
			_nValues = value;
		}
	}

	public System.Runtime.InteropServices.ComTypes.FILETIME LastWriteTime
	{
		get
		{
			return _ftLastWrite;
		}
		set
		{
			_ftLastWrite = value;
		}
	}

	/// <summary>
	/// Builds the full path by joining parent paths with a backslash; a parent with an empty path
	/// is skipped, so top-level keys carry no leading separator.
	/// </summary>
	public string Path
	{
		get
		{
			RemoteRegistryKey parent = _parent;
			if (parent != null && !string.IsNullOrEmpty(parent.Path))
			{
				return _parent.Path + "\\" + _sName;
			}
			return _sName;
		}
	}

	public unsafe void* KeyContext
	{
		get
		{
			return _hKeyContext;
		}
		set
		{
			_hKeyContext = value;
		}
	}

	/// <summary>
	/// The two date parts are stored as they come into LastWriteTime, with no conversion.
	/// </summary>
	protected unsafe void Initialize(RemoteRegistryKey parent, string sName, void* hKeyContext, int nSubKeys, int nValues, int dwHighDateTime, int dwLowDateTime)
	{
		_sName = sName;
		_parent = parent;
		_hKeyContext = hKeyContext;
		_nSubKeys = nSubKeys;
		_nValues = nValues;
		_ftLastWrite.dwHighDateTime = dwHighDateTime;
		_ftLastWrite.dwLowDateTime = dwLowDateTime;
	}

	/// <summary>
	/// Only forgets the handle pointer and does not close it remotely, so close the key through the
	/// connection before calling this.
	/// </summary>
	public unsafe void Clear()
	{
		_sName = "";
		_hKeyContext = null;
		_parent = null;
		_nSubKeys = 0;
		_nValues = 0;
		_ftLastWrite.dwHighDateTime = 0;
		_ftLastWrite.dwLowDateTime = 0;
	}

	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
	{
		if (bDisposing)
		{
			try
			{
				Clear();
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
