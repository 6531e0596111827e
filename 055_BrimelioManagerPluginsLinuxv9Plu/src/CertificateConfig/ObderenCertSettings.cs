/*
 * Holds the path constants and certificate file-type lists for the import, plus a serializable set
 * of selected files. Extensions, Filter and ExtensionFilters describe the same six file types in
 * three forms.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.IO.Compression;

using Brimelio.Manager.Console;
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;


namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.CertificateConfig
{
    [Serializable]
    public class ObderenCertSettings
    {
        #region consts
        public const string REPOSITORY_PATH = "ConfigImport"; 
        public const string EXISTING_FILES_PATH = @"tmp\config\files";
        public const string CERTS_SUBPATH = @"tmp\config\files\cacerts";
        public static readonly string[] Extensions =  {
                  ".cer",
                  ".crt",
                  ".der",
                  ".pem",
                  ".p12", 
                  ".pfx"
              };
        public const string Filter = "Certificate Files (*.cer;*.crt;*.der,*.pem;*.p12;*.pfx)|*.cer;*.crt;*.der;*.pem;*.p12;*.pfx|All Files (*.*)|*.*";
        public static readonly string[] ExtensionFilters = { "*.cer", "*.crt", "*.der", "*.pem", "*.p12", "*.pfx" };

        public const int ImageIndex = 0;
        #endregion


        /// <summary>
        /// FileInfo does not override Equals, so the set compares object references. Two FileInfo
        /// objects for the same path are both kept. The setter replaces the whole set.
        /// </summary>
        private HashSet<FileInfo> fileList = new HashSet<System.IO.FileInfo>();
        public HashSet<FileInfo> FileList
        {
            get { return fileList; }
            set { fileList = value; }
        }        
    }
}
