using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace PelteVel;

/// <summary>
/// A remote registry value kept as raw bytes; the typed accessors read and write Data through the
/// encoding or BitConverter.
/// </summary>
public class RemoteRegistryValue : RemoteDataObject
{
	protected RemoteRegistryKey _parent;

	protected RegistryValueKind _kind;

	protected byte[] _data;

	protected int _nSize;

	protected Encoding _encoding;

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

	public RegistryValueKind ValueKind
	{
		get
		{
			return _kind;
		}
		set
		{
			_kind = value;
		}
	}

	public byte[] Data
	{
		get
		{
			return _data;
		}
		set
		{
			_data = value;
		}
	}

	/// <summary>
	/// Trailing null characters are trimmed, so a stored terminator does not appear in the result;
	/// the encoding must be set before use.
	/// </summary>
	public string StringValue
	{
		get
		{
			char[] array = new char[1];
			array[0] = '\0';
			// Throws if the encoding or Data is null.
			return _encoding.GetString(_data).TrimEnd(array);
		}
		set
		{
			_data = _encoding.GetBytes(value);
			_kind = RegistryValueKind.String;
		}
	}

	/// <summary>
	/// Returns null unless the kind is MultiString; entries are split on two-byte zero units, so
	/// the data is expected in a two-byte encoding.
	/// </summary>
	public ArrayList MultiStringValue
	{
		get
		{
			if (_kind != RegistryValueKind.MultiString)
			{
				return null;
			}
			ArrayList arrayList = new ArrayList();
			int startIndex = 0;
			byte[] data = _data;
			int i = 2;
			while (true)
			{
				int pos = i - 2;
				// Each zero unit ends one entry; a second zero unit right after it, or the end of
				// data, stops the scan. For example "a\0\0" in two-byte units yields one entry.
				if (data[pos] == 0 && data[pos + 1] == 0)
				{
					arrayList.Add(_encoding.GetString(data, startIndex, pos - startIndex));
					startIndex = i;
					data = _data;
					// When the data has no closing double zero, reading past the end throws.
					if (i >= data.Length || (data[i] == 0 && data[i + 1] == 0))
					{
						break;
					}
				}
				i += 2;
			}
			return arrayList;
		}
		set
		{
			ArrayList arrayList = new ArrayList();
			int i = 0;
			// An empty list gives empty data with no terminator.
			if (0 < value.Count)
			{
				do
				{
					arrayList.AddRange(_encoding.GetBytes((string)value[i]));
					byte[] value2 = new byte[2]
					{
						0,
						0
					};
					arrayList.AddRange(value2);
					// After the last entry a second zero unit ends the whole list.
					if (i == value.Count - 1)
					{
						byte[] value3 = new byte[2]
						{
							0,
							0
						};
						arrayList.AddRange(value3);
					}
					i++;
				}
				while (i < value.Count);
			}
			_data = (byte[])arrayList.ToArray(typeof(byte));
			_kind = RegistryValueKind.MultiString;
		}
	}

	public uint DWordValue
	{
		get
		{
			// Needs at least four bytes of data, otherwise it throws.
			return BitConverter.ToUInt32(_data, 0);
		}
		set
		{
			_data = BitConverter.GetBytes(value);
			_kind = RegistryValueKind.DWord;
		}
	}

	public long QWordValue
	{
		get
		{
			// Needs at least eight bytes of data.
			return BitConverter.ToInt64(_data, 0);
		}
		set
		{
			_data = BitConverter.GetBytes(value);
			_kind = RegistryValueKind.QWord;
		}
	}

	/// <summary>
	/// Size is set only by SetData; the typed setters leave it unchanged.
	/// </summary>
	public int Size
	{
		get
		{
			return _nSize;
		}
		set
		{
			_nSize = value;
		}
	}

	public string Path => _parent.Path;

	public void Clear()
	{
		_sName = "";
		_parent = null;
		_kind = RegistryValueKind.Unknown;
		// The bytes are zeroed before the array is dropped, so other holders of the same array see
		// zeros too.
		byte[] data = _data;
		if (data != null)
		{
			Array.Clear(data, 0, data.Length);
		}
		_data = null;
		_nSize = 0;
	}

	/// <summary>
	/// Copies dwSize bytes from native memory, so lpData must point to at least that many readable
	/// bytes.
	/// </summary>
	public unsafe void SetData(byte* lpData, uint dwSize)
	{
		_nSize = (int)dwSize;
		_data = new byte[(int)dwSize];
		Marshal.Copy(new IntPtr(lpData), _data, 0, _nSize);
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
