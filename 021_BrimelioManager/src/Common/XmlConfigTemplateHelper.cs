/*
 * Reads the XmlConfigObject stored in a template archive that is a compressed tarball. It unpacks
 * the outer archive into a fresh temp folder, extracts only XmlConfigObject.json from the inner
 * tar, and deserializes that file. A missing or empty file, or any exception, gives null, and
 * exceptions are logged. The temp folder is deleted in every case.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common {
    public static class XmlConfigTemplateHelper {
        private const string XMLCONFIGOBJECT_JSON = "XmlConfigObject.json";
        public static XmlConfigObject ExtractXmlConfigObject( string templateTarGzPath ) {
            var tempPath = "";
            if ( templateTarGzPath.IsEmpty() ) {
                // This is the only failure thrown to the caller, and it happens before any temp
                // folder exists.
                throw new ArgumentException( "Empty or invalid template archive path.", "templateTarGzPath" );
            }

            try {
                tempPath = Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() );
                Directory.CreateDirectory( tempPath );

                var archive = new SevenZip( templateTarGzPath );
                if ( archive.Extract( tempPath ) ) {
                    // The inner tar's name is the outer file name without its last extension; for
                    // example, "t.tar.gz" gives "t.tar".
                    var tarball = new SevenZip( Path.Combine( tempPath, Path.GetFileNameWithoutExtension( archive.File.Name ) ) );
                    if ( tarball.Extract( tempPath, XMLCONFIGOBJECT_JSON ) ) {
                        var cfgObjPath = Path.Combine( tempPath, XMLCONFIGOBJECT_JSON );
                        if ( File.Exists( cfgObjPath ) ) {
                            var json = File.ReadAllText( cfgObjPath );
                            if ( !json.IsEmpty() ) {
                                return JsonConvert.DeserializeObject( json, typeof( XmlConfigObject ) ) as XmlConfigObject;
                            }
                        }
                    }
                }
            }
            catch ( Exception ex ) {
                Log.LogException( ex, true );
            }
            finally {
                if ( !tempPath.IsEmpty() && Directory.Exists( tempPath ) ) {
                    try {
                        // Delete failures are ignored so cleanup never hides the result.
                        Directory.Delete( tempPath, true );
                    } catch { }
                }
            }

            return null;
        }
    }
}
