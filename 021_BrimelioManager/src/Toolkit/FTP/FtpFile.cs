/*
 * Holds one FTP file name, given either to the constructor or through the Name property.
 */
namespace Brimelio.Manager.Toolkit.FTP
{
    public class FtpFile
    {
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public FtpFile()
        {
        }
        public FtpFile(string name)
        {
            Name = name;
        }
    }
}
