/*
 * Two enums select the FTP data-connection mode and transfer type.
 */
namespace FTPClient
{
	public enum FTPMode { Passive = 1, Active = 2 };
	public enum FTPFileTransferType { ASCII = 1, Binary = 2 };

}
