/*
 * Exports registry keys to .reg text, either by running regedit.exe /E against a short DOS path or
 * by walking keys directly. A key path string is split into a hive name and a subkey path and
 * opened in the 64-bit view. A single writer then gets the header and a blank line, and each key's
 * own line, its values and its non-excluded subkeys are written recursively. String and DWORD
 * values are written inline; expandable, multi-string, binary and QWORD values go through the
 * wrapped hex formatter. Exceptions are swallowed at every level, so the public export methods
 * report failure only through their bool result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using Microsoft.Win32;

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Data.Backup
{
    // MgrLib has a Brimelio.Manager.Console namespace.
    using Console = System.Console;

    public static class RegistryHelper
    {
        /// <summary>
        /// Binds the ANSI entry point; VBByRefStr passes the managed string by reference as the
        /// long path, and the return value is the number of characters written, or 0 on failure.
        /// </summary>
        [DllImport( "kernel32", EntryPoint = "GetShortPathNameA", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true )]
        private static extern int GetShortPathName( [MarshalAs( UnmanagedType.VBByRefStr )] ref String lpszLongPath,
            StringBuilder lpszShortPath, int cchBuffer );

        /// <summary>
        /// Must be the first line of the export; each export method follows it with a blank line
        /// before the first key section.
        /// </summary>
        private const string REG_EXPORT_HEADER = "Windows Registry Editor Version 5.00";

        /// <summary>
        /// The empty append creates the target file if it is missing, because GetShortPathName
        /// resolves only existing paths. The short form is passed unquoted to regedit, while the
        /// key path is quoted.
        /// </summary>
        public static void ExportKeyDosFilename( string regKeyPath, string path )
        {
            FileAppend( path, "" );
            ExecuteRegistry( "regedit.exe", $"/E {GetDosPath( path )} \"{regKeyPath}\"", ProcessWindowStyle.Normal );
        }

        /// <summary>
        /// Opens the file for appending, creating it if absent; a null or empty args array writes
        /// nothing but still creates the file.
        /// </summary>
        public static void FileAppend( string path, params string[] args )
        {
            using( var sw = File.AppendText( path ) )
                for( var i = 0; args != null && i < args.Length; i++ )
                    sw.Write( args[i] );
        }

        public static string GetDosPath( string path )
        {
            return GetShortFileName( path );
        }

        public static string GetShortFileName( string path )
        {
            var dosPath = new StringBuilder( 1024 );
            // The call fills dosPath and returns its length; on failure that is 0, so an empty
            // string comes back.
            var result = GetShortPathName( ref path, dosPath, dosPath.Capacity );
            return dosPath.ToString( 0, result );
        }

        /// <summary>
        /// Tests only whether fullPath ends with subPath, ignoring case, and both must be
        /// non-blank. For example, "Software\Foo" matches "HKEY_CURRENT_USER\Software\Foo".
        /// </summary>
        private static bool IsSubPathOf( this string subPath, string fullPath )
        {
            return !string.IsNullOrWhiteSpace( fullPath )
                && !string.IsNullOrWhiteSpace( subPath )
                && fullPath.EndsWith( subPath, StringComparison.OrdinalIgnoreCase );
        }

        /// <summary>
        /// Starts the process without the shell and with both streams redirected, reads all of
        /// stderr and then all of stdout, and waits for exit. Stdout is returned; if anything
        /// throws, the message and the output captured so far (usually empty) are printed to the
        /// console.
        /// </summary>
        public static string ExecuteRegistry( string path, string arguments, ProcessWindowStyle style )
        {
            var backupResult = "";
            try
            {
                var startInfo = new ProcessStartInfo( path, arguments );

                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardError = true;
                startInfo.RedirectStandardOutput = true;

                using( var backupProcess = Process.Start( startInfo ) )
                {
                    var errorOutput = backupProcess.StandardError.ReadToEnd();
                    backupResult = backupProcess.StandardOutput.ReadToEnd();

                    backupProcess.WaitForExit();
                }
            }
            catch( Exception e )
            {
                Console.WriteLine( e.Message );
                Console.WriteLine( backupResult );
            }
            return backupResult;
        }

        /// <summary>
        /// Accepts either the short or the full hive name, ignoring case, and always opens the
        /// 64-bit registry view. It returns the base key when no subkey path follows, and the
        /// OpenSubKey result (null if the subkey is absent) otherwise. An unknown hive or any
        /// exception gives null.
        /// </summary>
        public static RegistryKey OpenRegKey( string regKeyPath )
        {
            RegistryKey result = null;
            try
            {
                if( !regKeyPath.IsEmpty() )
                {
                    // A count of 2 keeps the rest intact: "HKLM\Software\X\Y" splits into "HKLM"
                    // and "Software\X\Y".
                    var splits = regKeyPath.Split( new char[] { '\\' }, 2 );
                    if( splits != null && splits.Length > 0 )
                    {
                        if( splits[0].Equals( "HKCR", StringComparison.OrdinalIgnoreCase ) ||
                            splits[0].Equals( "HKEY_CLASSES_ROOT", StringComparison.OrdinalIgnoreCase ) )
                            result = RegistryKey.OpenBaseKey( RegistryHive.ClassesRoot, RegistryView.Registry64 );

                        else if( splits[0].Equals( "HKCU", StringComparison.OrdinalIgnoreCase ) ||
                                 splits[0].Equals( "HKEY_CURRENT_USER", StringComparison.OrdinalIgnoreCase ) )
                            result = RegistryKey.OpenBaseKey( RegistryHive.CurrentUser, RegistryView.Registry64 );

                        else if( splits[0].Equals( "HKLM", StringComparison.OrdinalIgnoreCase ) ||
                                 splits[0].Equals( "HKEY_LOCAL_MACHINE", StringComparison.OrdinalIgnoreCase ) )
                            result = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry64 );

                        else if( splits[0].Equals( "HKU", StringComparison.OrdinalIgnoreCase ) ||
                                 splits[0].Equals( "HKEY_USERS", StringComparison.OrdinalIgnoreCase ) )
                            result = RegistryKey.OpenBaseKey( RegistryHive.Users, RegistryView.Registry64 );

                        else if( splits[0].Equals( "HKCC", StringComparison.OrdinalIgnoreCase ) ||
                                 splits[0].Equals( "HKEY_CURRENT_CONFIG", StringComparison.OrdinalIgnoreCase ) )
                            result = RegistryKey.OpenBaseKey( RegistryHive.CurrentConfig, RegistryView.Registry64 );

                        if( result != null )
                            return splits.Length > 1 && !splits[1].IsEmpty() ? result.OpenSubKey( splits[1] ) : result;
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Two zero bytes form one UTF-16 null character, used to end each string and to end a
        /// multi-string list.
        /// </summary>
        private static readonly byte[] NULL_TERMINATOR = new byte[] { 0x00, 0x00 };

        //https://support.microsoft.com/en-us/help/310516/how-to-add-modify-or-delete-registry-subkeys-and-values-by-using-a-reg
        //You can specify binary data, DWORD values, and string values in one or more of the following formats:

        //* hex: For binary value entries, use the format hex:bb, nn,nn,nn,...., where each nn is a byte that is represented in hexadecimal format and separated by commas.
        //* dword: For DWORD value entries, use the format dword: dddddddd, where dddddddd represents the data.
        //* " ": For string value entries, enclose the string value in quotation marks (" "), such as " string data ".
        //* hex(2): 
        //   Indicates an expandable string value. REG_EXPAND_SZ = 0x00000002: It is a string. The contents are human readable. However it has not been expanded by the registry. 
        //   LikeC:\Windows\MyFile.exe or %SYSTEMROO%\SomeFile.dllis NOTexpanded.

        //* hex(7): 
        //   Indicates a multiple string value. A text string written multiple times to a buffer, such as Type1\0Type2\0Type3\0Type4\0Type5\0Type6\0Type7\0Type8\0Type9\0Type10\0Dependencies and Api.\0.

        // hexadecimal format
        // 2 hexadecimal format digits per byte
        // separate bytes by comma
        // continue across multiple lines
        // each line (Except the last line) terminates with a backslash character

        private static string FormatExportHexValue( string valueName, RegistryValueKind valueKind, byte[] valueBytes )
        {
            // A value with an empty name is written as the unnamed default value, starting with @.
            var sb = new StringBuilder();
            // A null name yields an empty string.
            if( valueName != null )
            {
                var sbFirstLine = new StringBuilder();
                sbFirstLine.Append( valueName.Length == 0 ? "@=hex" : string.Format( "\"{0}\"=hex", valueName ) );
                if( valueKind == RegistryValueKind.Binary )
                {
                    sbFirstLine.Append( ":" );
                }
                else
                {
                    // Other kinds put their numeric kind in lowercase hex inside the parentheses:
                    // ExpandString gives "hex(2):", MultiString "hex(7):" and QWord "hex(b):".
                    sbFirstLine.AppendFormat( "({0:x}):", (int)valueKind );
                }

                if( valueBytes != null && valueBytes.Length > 0 )
                {
                    // Index of the last byte, which triggers the early return once it has been
                    // appended.
                    var maxUbound = valueBytes.GetUpperBound( 0 );
                    for( var i = 0; i < valueBytes.Length; i++ )
                    {
                        // The comma is written before the length check, so a wrapped line ends
                        // with ",\" and the next line starts with two spaces and the next byte.
                        if( i > 0 )
                            sbFirstLine.Append( "," );

                            // determine if more rows
                            if( sbFirstLine.Length >= 77 )
                            {
                                // terminate line append return line and carry on
                                sbFirstLine.Append( "\\" );
                                sb.AppendLine( sbFirstLine.ToString() );
                                //reset sb
                                sbFirstLine = new StringBuilder( "  " );
                            }

                        sbFirstLine.AppendFormat( "{0:x2}", valueBytes[i] );
                        // After the final byte the pending line is added without a trailing
                        // backslash or newline; the caller's WriteLine ends it.
                        if( i == maxUbound )
                        {
                            sb.Append( sbFirstLine.ToString() );
                            return sb.ToString();
                        }
                    }
                }
                else
                {
                    // With no bytes, only the prefix is produced, for example "@=hex:" for an
                    // unnamed empty binary value.
                    sb.Append( sbFirstLine.ToString() );
                }
            }
            return sb.ToString();
        }

        private static string ExportRegValue( RegistryKey regKey, string valueName, StreamWriter writer )
        {
            try
            {
                if( regKey != null && writer != null && writer.BaseStream.CanWrite )
                {
                    // Backslashes and quotes in the name are escaped as .reg text requires, so a
                    // name such as a"b is written as "a\"b".
                    var name = valueName.Replace( "\\", @"\\" ).Replace( "\"", "\\\"" );
                    var valueKind = regKey.GetValueKind( valueName );
                    // Environment references such as %SystemRoot% are read unexpanded, so they are
                    // stored as written.
                    var value = regKey.GetValue( valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames );

                    // Kinds without a case here (such as None or Unknown) produce no output, and
                    // any exception while reading a value is swallowed, so that value is skipped.
                    switch( valueKind )
                    {
                        case RegistryValueKind.String:
                            {
                                var val = ( value as string ).Replace( "\\", @"\\" ).Replace( "\"", "\\\"" );
                                if( name.IsEmpty() )
                                {
                                    writer.WriteLine( "@=\"{1}\"", name, val );
                                }
                                else
                                {
                                    writer.WriteLine( "\"{0}\"=\"{1}\"", name, val );
                                }
                                break;
                            }
                        case RegistryValueKind.ExpandString:
                            {
                                // The text is stored as UTF-16 LE bytes plus one null character,
                                // in hex(2) form.
                                var valueBytes = Encoding.Unicode.GetBytes( value as string ).Concat( NULL_TERMINATOR ).ToArray();
                                var val = FormatExportHexValue( name, valueKind, valueBytes );
                                writer.WriteLine( val );
                                break;
                            }
                        case RegistryValueKind.Binary:
                            {
                                var val = FormatExportHexValue( name, valueKind, value as byte[] );
                                writer.WriteLine( val );
                                break;
                            }
                        case RegistryValueKind.DWord:
                            {
                                // The value is written as exactly eight lowercase hex digits, so
                                // 255 becomes dword:000000ff.
                                writer.WriteLine( "\"{0}\"=dword:{1:x8}", name, (int)value );
                                break;
                            }
                        case RegistryValueKind.MultiString:
                            {
                                // Each string contributes its UTF-16 bytes plus a null character,
                                // and one more null ends the list. For example, {"a","b"} gives
                                // 61,00,00,00,62,00,00,00,00,00.
                                var valueBytes = ( value as string[] )
                                    .Select( s => Encoding.Unicode.GetBytes( s ) )
                                    .Aggregate( new List<byte>(),
                                    ( r, n ) =>
                                    {
                                        r.AddRange( n.Concat( NULL_TERMINATOR ) );
                                        return r;
                                    } ).Concat( NULL_TERMINATOR )
                                    .ToArray();

                                var val = FormatExportHexValue( name, valueKind, valueBytes );
                                writer.WriteLine( val );
                                break;
                            }
                        case RegistryValueKind.QWord:
                            {
                                // BitConverter emits the eight bytes in machine byte order.
                                var val = FormatExportHexValue( name, valueKind, BitConverter.GetBytes( (long)value ) );
                                writer.WriteLine( val );
                                break;
                            }
                    }
                }
            }
            catch { }
            return "";
        }

        private static bool ExportRegKey( RegistryKey regKey, StreamWriter writer, params string[] excludedKeyNames )
        {
            try
            {
                if( regKey != null && writer != null && writer.BaseStream.CanWrite )
                {
                    // RegistryKey.ToString() gives the full name including the hive, for example
                    // HKEY_CURRENT_USER\Software\X, which becomes the section header.
                    writer.WriteLine( "[{0}]", regKey.ToString() );

                    foreach( var name in regKey.GetValueNames() )
                    {
                        ExportRegValue( regKey, name, writer );
                    }
                    // The blank line separates this key's values from the next section.
                    writer.WriteLine();

                    foreach( var subKeyName in regKey.GetSubKeyNames() )
                    {
                        // A subkey is skipped when an excluded entry equals its bare name or ends
                        // its full path. The full path is built with Path.Combine, which joins the
                        // parts with a backslash.
                        if( excludedKeyNames == null || !excludedKeyNames.Any( e => e.Equals( subKeyName, StringComparison.OrdinalIgnoreCase )
                           || IsSubPathOf( e, Path.Combine( regKey.ToString(), subKeyName ) ) ) )
                        {
                            // An exception opening or exporting one subkey is swallowed here, so
                            // its siblings are still exported.
                            try
                            {
                                using( var subRegKey = regKey.OpenSubKey( subKeyName ) )
                                {
                                    ExportRegKey( subRegKey, writer, excludedKeyNames );
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
            catch { }
            return false;
        }

        public static bool ExportRegistryKey( RegistryKey regKey, string exportFilePath, params string[] excludedKeyNames )
        {
            try
            {
                if( regKey != null && !exportFilePath.IsEmpty() )
                {
                    var exportFileInfo = new FileInfo( exportFilePath );
                    // Missing folders are created and any existing file is deleted, so each export
                    // starts from an empty file.
                    if( !exportFileInfo.Directory.Exists ) exportFileInfo.Directory.Create();
                    if( exportFileInfo.Exists ) exportFileInfo.Delete();

                    using( var writer = new StreamWriter( exportFileInfo.Create() ) )
                    {
                        writer.WriteLine( REG_EXPORT_HEADER );
                        writer.WriteLine();

                        ExportRegKey( regKey, writer, excludedKeyNames );
                        // True means only that the file was created and the walk ran; errors on
                        // individual keys and values were swallowed. The writer is flushed on
                        // disposal, and regKey stays open for the caller to dispose.
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        public static bool ExportRegistryKey( string regKeyPath, string exportFilePath, params string[] excludedKeyNames )
        {
            if( !regKeyPath.IsEmpty() && !exportFilePath.IsEmpty() )
            {
                // The key opened here is disposed after the export. A null key from an
                // unresolvable path makes the RegistryKey overload return false.
                using( var regKey = OpenRegKey( regKeyPath ) )
                    return ExportRegistryKey( regKey, exportFilePath, excludedKeyNames );
            }

            return false;
        }

        /// <summary>
        /// Writes all given keys into one file under a single header; the caller still owns and
        /// disposes the keys.
        /// </summary>
        public static bool ExportRegistryKeys( IEnumerable<RegistryKey> regKeys, string exportFilePath, params string[] excludedKeyNames )
        {
            try
            {
                if( regKeys != null && !exportFilePath.IsEmpty() )
                {
                    var exportFileInfo = new FileInfo( exportFilePath );
                    if( !exportFileInfo.Directory.Exists ) exportFileInfo.Directory.Create();
                    if( exportFileInfo.Exists ) exportFileInfo.Delete();

                    using( var writer = new StreamWriter( exportFileInfo.Create() ) )
                    {
                        writer.WriteLine( REG_EXPORT_HEADER );
                        writer.WriteLine();

                        foreach( var regKey in regKeys )
                            ExportRegKey( regKey, writer, excludedKeyNames );

                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        public static bool ExportRegistryKeys( IEnumerable<string> regKeyPathes, string exportFilePath, params string[] excludedKeyNames )
        {
            try
            {
                if( regKeyPathes != null && !exportFilePath.IsEmpty() )
                {
                    var exportFileInfo = new FileInfo( exportFilePath );
                    if( !exportFileInfo.Directory.Exists ) exportFileInfo.Directory.Create();
                    if( exportFileInfo.Exists ) exportFileInfo.Delete();

                    using( var writer = new StreamWriter( exportFileInfo.Create() ) )
                    {
                        writer.WriteLine( REG_EXPORT_HEADER );
                        writer.WriteLine();

                        // Each key is opened and disposed in turn; a path that cannot be opened
                        // gives null, which ExportRegKey ignores, and the method still returns
                        // true.
                        foreach( var path in regKeyPathes )
                            using( var regKey = OpenRegKey( path ) )
                                ExportRegKey( regKey, writer, excludedKeyNames );

                        return true;
                    }
                }
            }
            catch { }
            return false;
        }
    }
}
