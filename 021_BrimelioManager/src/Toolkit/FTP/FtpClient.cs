using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace Brimelio.Manager.Toolkit.FTP
{
	/// <summary>
	/// FTP client for the configuration and command channel of NXC clients. Data transfers use
	/// passive mode. A reply that does not arrive within Timeout throws TimeoutException.
	/// </summary>
	public class FtpClient : IDisposable
	{
		private static IPAddress localAddress = IPAddress.Any;
		private static readonly Regex rxPassive = new Regex(@"(\d+),(\d+),(\d+),(\d+),(\d+),(\d+)");

		private readonly string host;
		private readonly string username;
		private readonly string password;
		private TcpClient control;
		private StreamReader reader;

		public int Port { get; set; } = 21;
		public int Timeout { get; set; } = 10000;

		/// <summary>
		/// The greeting the server sent when the connection was opened.
		/// </summary>
		public FtpResponse ServerResponse { get; private set; }

		public bool Connected { get { return control != null && control.Connected; } }

		public FtpClient(string host, string username, string password)
		{
			this.host = host;
			this.username = username;
			this.password = password;
		}

		/// <summary>
		/// Sets the local address that the client's connections leave from.
		/// </summary>
		public static void SetHost(string address)
		{
			IPAddress parsed;
			localAddress = IPAddress.TryParse(address, out parsed) ? parsed : IPAddress.Any;
		}

		public static FtpClient ConnectTo(string host, string username, string password)
		{
			FtpClient client = new FtpClient(host, username, password);
			client.Connect();
			return client;
		}

		public void Connect()
		{
			control = Open(host, Port);
			reader = new StreamReader(control.GetStream(), Encoding.ASCII);
			ServerResponse = ReadResponse();
			FtpResponse response = SendCommand(FtpCommand.USER, username);
			if (response.Code == StatusCode.SendPassword)
				response = SendCommand(FtpCommand.PASS, password);
			if (response.Code != StatusCode.LoggedInProceed)
				throw new IOException("FTP login failed: " + response.Message);
		}

		/// <summary>
		/// Sends a command. RETR, STOR, LIST and NLST open a passive data connection first; data that
		/// the server sends on it is read and dropped, and the reply that closes the transfer is
		/// returned.
		/// </summary>
		public FtpResponse SendCommand(FtpCommand command, string argument = null)
		{
			if (IsTransfer(command))
			{
				return Transfer(command, argument, stream => stream.CopyTo(Stream.Null));
			}
			WriteLine(string.IsNullOrEmpty(argument) ? command.ToString() : command + " " + argument);
			return ReadResponse();
		}

		public void RetrieveFile(string remoteFile, string localFile, TransferType type)
		{
			SetType(type);
			using (FileStream file = File.Create(localFile))
			{
				FtpResponse response = Transfer(FtpCommand.RETR, remoteFile, stream => stream.CopyTo(file));
				CheckTransfer(response, remoteFile);
			}
		}

		public void SendFile(string localFile, string remoteFile, TransferType type)
		{
			SetType(type);
			using (FileStream file = File.OpenRead(localFile))
			{
				FtpResponse response = Transfer(FtpCommand.STOR, remoteFile, stream => file.CopyTo(stream));
				CheckTransfer(response, remoteFile);
			}
		}

		public string ReadFileToEnd(string remoteFile)
		{
			SetType(TransferType.ASCII);
			string text = null;
			FtpResponse response = Transfer(FtpCommand.RETR, remoteFile, stream => text = new StreamReader(stream, Encoding.ASCII).ReadToEnd());
			CheckTransfer(response, remoteFile);
			return text;
		}

		/// <summary>
		/// The server's working directory (PWD): the quoted path of the 257 reply.
		/// </summary>
		public string GetCurrentDirectory()
		{
			FtpResponse response = SendCommand(FtpCommand.PWD);
			if (response.Code != StatusCode.PathnameCreated)
				throw new IOException("FTP PWD failed: " + response.Message);
			Match match = Regex.Match(response.Message, "\"((?:[^\"]|\"\")*)\"");
			return match.Success ? match.Groups[1].Value.Replace("\"\"", "\"") : response.Message;
		}

		/// <summary>
		/// Changes the server's working directory (CWD).
		/// </summary>
		public void SetCurrentDirectory(string directory)
		{
			FtpResponse response = SendCommand(FtpCommand.CWD, directory);
			if (response.Code != StatusCode.FileActionOK)
				throw new IOException(string.Format("FTP CWD '{0}' failed: {1}", directory, response.Message));
		}

		public void Close()
		{
			if (Connected)
			{
				try { WriteLine(FtpCommand.QUIT.ToString()); ReadResponse(); }
				catch (IOException) { }
				catch (TimeoutException) { }
			}
			control?.Close();
			control = null;
		}

		public void Dispose()
		{
			Close();
		}

		private static bool IsTransfer(FtpCommand command)
		{
			return command == FtpCommand.RETR || command == FtpCommand.STOR || command == FtpCommand.LIST || command == FtpCommand.NLST;
		}

		private static void CheckTransfer(FtpResponse response, string remoteFile)
		{
			if (response.Code != StatusCode.ClosingData && response.Code != StatusCode.FileActionOK)
				throw new IOException(string.Format("FTP transfer of '{0}' failed: {1}", remoteFile, response.Message));
		}

		private void SetType(TransferType type)
		{
			SendCommand(FtpCommand.TYPE, type.GetTagString());
		}

		private FtpResponse Transfer(FtpCommand command, string argument, Action<Stream> onData)
		{
			FtpResponse response = SendCommand(FtpCommand.PASV);
			Match match = rxPassive.Match(response.Message);
			if (response.Code != StatusCode.EnteringPassive || !match.Success)
				return response;
			int dataPort = int.Parse(match.Groups[5].Value) * 256 + int.Parse(match.Groups[6].Value);
			using (TcpClient data = Open(host, dataPort))
			{
				WriteLine(command + " " + argument);
				response = ReadResponse();
				if (response.Code != StatusCode.OpeningData && response.Code != StatusCode.DataAlreadyOpen)
					return response;
				using (NetworkStream stream = data.GetStream())
				{
					onData(stream);
				}
			}
			return ReadResponse();
		}

		private TcpClient Open(string address, int port)
		{
			TcpClient client = new TcpClient(new IPEndPoint(localAddress, 0)) { ReceiveTimeout = Timeout, SendTimeout = Timeout };
			if (!client.ConnectAsync(address, port).Wait(Timeout))
			{
				client.Close();
				throw new TimeoutException(string.Format("No connection to {0}:{1}.", address, port));
			}
			return client;
		}

		private void WriteLine(string line)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(line + FtpResponse.NewLine);
			control.GetStream().Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Reads one reply, with all the lines of a multi-line ("123-") reply.
		/// </summary>
		private FtpResponse ReadResponse()
		{
			StringBuilder text = new StringBuilder();
			string line;
			try
			{
				do
				{
					line = reader.ReadLine();
					if (line == null)
						throw new SocketException((int)SocketError.ConnectionReset);
					text.Append(line).Append(FtpResponse.NewLine);
				}
				while (line.Length < 4 || line[3] == '-' || !char.IsDigit(line[0]));
			}
			catch (IOException e) when (e.InnerException is SocketException se && se.SocketErrorCode == SocketError.TimedOut)
			{
				throw new TimeoutException("No message returned for this request.", e);
			}
			return new FtpResponse(text.ToString());
		}
	}
}
