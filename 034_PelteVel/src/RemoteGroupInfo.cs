using System.Runtime.InteropServices;

namespace PelteVel;

/// <summary>
/// A remote group with its descriptive comment; disposing blanks the comment before the base blanks
/// the name.
/// </summary>
public class RemoteGroupInfo : RemoteDataObject
{
	protected string _sComment;

	public string Comment
	{
		get
		{
			return _sComment;
		}
		set
		{
			_sComment = value;
		}
	}

	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
	{
		if (bDisposing)
		{
			try
			{
				_sComment = "";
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
