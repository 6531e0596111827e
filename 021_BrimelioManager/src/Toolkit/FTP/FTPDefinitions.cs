/*
 * Enumerates FTP command verbs, active and passive transfer modes, and transfer types. EnumTag
 * gives each transfer type its one-letter protocol code, and Image has the same value as Binary,
 * so both carry "I" and ToString may return either name.
 */
namespace Brimelio.Manager.Toolkit.FTP
{
	public enum FtpCommand
	{
		ABOR,
		ACCT,
		ALLO,
		APPE,
		CDUP,
		CWD,
		DELE,
		HELP,
		LIST,
		MDTM,
		MKD,
		MODE,
		NLST,
		NOOP,
		PASS,
		PASV,
		PORT,
		PWD,
		QUIT,
		REIN,
		REST,
		RETR,
		RMD,
		RNFR,
		RNTO,
		SITE,
		SIZE,
		STAT,
		STOR,
		STOU,
		STRU,
		SYST,
		TYPE,
		USER
	}

	public enum TransferMode
	{
		Active,
		Passive
	}

	public enum TransferType
	{
		[EnumTag("A")]
		ASCII,
		[EnumTag("I")]
		Binary,
		// FTP's own name for the binary type (TYPE I).
		Image = Binary
	}
}
