using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using System.Text;
using System.Threading;

using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.HttpService;

/// <summary>
/// HTTPS file server for HttpsRoot. Every request must sign in with Basic authentication, user
/// name and password both being the manager's WsRelayCode (the code the web console gets from
/// GetSwat). Failed sign-ins go to LoginAuditor, which locks the address out after repeated
/// failures. One request per connection.
/// </summary>
public class TlsServer
{
    private const int MAX_HEADER_LENGTH = 16384;
    private const string REALM = "HttpsRoot";

    private static TlsServer instance;

    private readonly LoginAuditor auditor = new();
    private TcpListener listener;
    private X509Certificate2 certificate;
    private string rootPath;

    /// <summary>
    /// Null arguments take the manager's settings: every address (loopback only when
    /// AllowExternalHttp is off), the certificate with
    /// the saved thumbprint (or a self-signed one when allowed) and HttpsRoot.
    /// </summary>
    public static bool StartServerOnThread( IPAddress address, int port, X509Certificate2 certificate, string rootPath )
    {
        try
        {
            StopInstance();
            MgrSettings settings = MgrSettings.Instance;
            TlsServer server = new()
            {
                certificate = certificate ?? LoadCertificate( settings ),
                rootPath = rootPath ?? settings.HttpsRoot,
            };
            if ( server.certificate == null )
            {
                ServerLog.LogError( "TLS server: no SSL certificate available." );
                return false;
            }

            server.listener = new TcpListener( address ?? ( settings.AllowExternalHttp ? IPAddress.Any : IPAddress.Loopback ), port );
            server.listener.Start();
            new Thread( server.Listen ) { IsBackground = true }.Start();
            instance = server;
            ServerLog.LogMessage( "TLS server listening on {0}, root '{1}'.", server.listener.LocalEndpoint, server.rootPath );
            return true;
        }
        catch ( Exception ex )
        {
            ServerLog.LogException( ex, true, "(TLS port {0})", port );
        }
        return false;
    }

    public static void StopInstance()
    {
        if ( instance != null )
        {
            instance.listener.Stop();
            instance = null;
        }
    }

    private static X509Certificate2 LoadCertificate( MgrSettings settings )
    {
        X509Certificate2 cert = null;
        if ( !settings.SslCertThumbprint.IsEmpty() )
        {
            foreach ( StoreLocation location in new[] { StoreLocation.LocalMachine, StoreLocation.CurrentUser } )
            {
                X509Store store = new( StoreName.My, location );
                store.Open( OpenFlags.ReadOnly );
                cert ??= store.Certificates.Find( X509FindType.FindByThumbprint, settings.SslCertThumbprint, false )
                    .OfType< X509Certificate2 >().FirstOrDefault( c => c.HasPrivateKey );
                store.Close();
            }
        }
        if ( cert == null && settings.AllowSelfSignedCert )
        {
            ServerLog.LogMessage( "Creating self-signed SSL Certificate..." );
            cert = CreateSelfSignedCertificate( Dns.GetHostName() );
        }
        return cert;
    }

    /// <summary>
    /// RSA 2048, SHA-256, five years; made with BouncyCastle, as Mono cannot make one itself.
    /// </summary>
    private static X509Certificate2 CreateSelfSignedCertificate( string subjectName )
    {
        SecureRandom random = new();
        RsaKeyPairGenerator keyGenerator = new();
        keyGenerator.Init( new KeyGenerationParameters( random, 2048 ) );
        AsymmetricCipherKeyPair keys = keyGenerator.GenerateKeyPair();

        X509Name name = new( "CN=" + subjectName );
        X509V3CertificateGenerator generator = new();
        generator.SetSerialNumber( BigInteger.ProbablePrime( 120, new Random() ) );
        generator.SetIssuerDN( name );
        generator.SetSubjectDN( name );
        generator.SetNotBefore( DateTime.UtcNow.AddDays( -1 ) );
        generator.SetNotAfter( DateTime.UtcNow.AddYears( 5 ) );
        generator.SetPublicKey( keys.Public );
        Org.BouncyCastle.X509.X509Certificate certificate = generator.Generate( new Asn1SignatureFactory( "SHA256WITHRSA", keys.Private, random ) );

        Pkcs12Store pkcs12 = new Pkcs12StoreBuilder().Build();
        pkcs12.SetKeyEntry( subjectName, new AsymmetricKeyEntry( keys.Private ), new[] { new X509CertificateEntry( certificate ) } );
        using MemoryStream stream = new();
        pkcs12.Save( stream, subjectName.ToCharArray(), random );
        return new X509Certificate2( stream.ToArray(), subjectName, X509KeyStorageFlags.Exportable );
    }

    private void Listen()
    {
        while ( true )
        {
            TcpClient client;
            try
            {
                client = listener.AcceptTcpClient();
            }
            catch ( Exception )
            {
                // StopInstance stops the listener, which ends the wait for a connection.
                break;
            }
            ThreadPool.QueueUserWorkItem( _ => Serve( client ) );
        }
    }

    private void Serve( TcpClient client )
    {
        IPAddress ip = ( (IPEndPoint)client.Client.RemoteEndPoint ).Address;
        try
        {
            using ( client )
            using ( SslStream ssl = new( client.GetStream(), false ) )
            {
                client.ReceiveTimeout = 30000;
                ssl.AuthenticateAsServer( certificate, false, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false );

                Dictionary< string, string > headers = new( StringComparer.OrdinalIgnoreCase );
                string[] request = ReadRequest( ssl, headers );
                if ( request == null || request.Length < 2 )
                {
                    return;
                }

                if ( auditor.IsLockedOut( ip ) )
                {
                    WriteResponse( ssl, 403, "Forbidden", null );
                    return;
                }

                if ( !headers.TryGetValue( "Authorization", out string authorization ) )
                {
                    WriteResponse( ssl, 401, "Unauthorized", null );
                    return;
                }

                if ( !IsAuthorized( authorization ) )
                {
                    ServerLog.LogWarning( "TLS {0} - Sign-in failed.", ip );
                    auditor.LoginFailed( ip );
                    WriteResponse( ssl, 401, "Unauthorized", null );
                    return;
                }
                auditor.LoginSucceeded( ip );

                string path = HttpServer.MapPath( rootPath, request[ 1 ].Split( '?' )[ 0 ] );
                if ( request[ 0 ] != "GET" && request[ 0 ] != "HEAD" )
                {
                    WriteResponse( ssl, 405, "Method Not Allowed", null );
                }
                else if ( path == null || !File.Exists( path ) )
                {
                    WriteResponse( ssl, 404, "Not Found", null );
                }
                else
                {
                    WriteResponse( ssl, 200, "OK", request[ 0 ] == "GET" ? File.ReadAllBytes( path ) : null, new FileInfo( path ).Length );
                }
            }
        }
        catch ( Exception ex )
        {
            ServerLog.LogException( ex, false, "(TLS client {0})", ip );
        }
    }

    private static bool IsAuthorized( string authorization )
    {
        if ( !authorization.StartsWith( "Basic ", StringComparison.OrdinalIgnoreCase ) )
        {
            return false;
        }
        string code = MgrSettings.Instance.WsRelayCode.ToString();
        try
        {
            string[] credentials = Encoding.UTF8.GetString( Convert.FromBase64String( authorization.Substring( 6 ).Trim() ) ).Split( new[] { ':' }, 2 );
            return credentials.Length == 2 && credentials[ 0 ] == code && credentials[ 1 ] == code;
        }
        catch ( FormatException )
        {
            return false;
        }
    }

    /// <summary>
    /// Reads the request head; returns the request line's words and fills headers, or null when
    /// the connection ends first or the head is too long.
    /// </summary>
    private static string[] ReadRequest( Stream stream, Dictionary< string, string > headers )
    {
        StringBuilder head = new();
        int b;
        while ( ( b = stream.ReadByte() ) != -1 && head.Length < MAX_HEADER_LENGTH )
        {
            head.Append( (char)b );
            if ( head.Length >= 4 && head.ToString( head.Length - 4, 4 ) == "\r\n\r\n" )
            {
                string[] lines = head.ToString().Split( new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries );
                for ( int i = 1; i < lines.Length; i++ )
                {
                    int colon = lines[ i ].IndexOf( ':' );
                    if ( colon > 0 )
                    {
                        headers[ lines[ i ].Substring( 0, colon ).Trim() ] = lines[ i ].Substring( colon + 1 ).Trim();
                    }
                }
                return lines[ 0 ].Split( ' ' );
            }
        }
        return null;
    }

    private static void WriteResponse( Stream stream, int status, string reason, byte[] body, long length = 0 )
    {
        StringBuilder head = new();
        head.Append( $"HTTP/1.1 {status} {reason}\r\n" );
        if ( status == 401 )
        {
            head.Append( $"WWW-Authenticate: Basic realm=\"{REALM}\"\r\n" );
        }
        head.Append( $"Content-Length: {( body != null ? body.Length : length )}\r\n" );
        head.Append( "Connection: close\r\n\r\n" );

        byte[] headBytes = Encoding.ASCII.GetBytes( head.ToString() );
        stream.Write( headBytes, 0, headBytes.Length );
        if ( body != null )
        {
            stream.Write( body, 0, body.Length );
        }
        stream.Flush();
    }
}
