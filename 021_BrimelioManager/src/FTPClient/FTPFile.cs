/*
 * Holds a single file name as a settable property.
 */
namespace FTPClient
{
    public class FTPFile
    {
        private string name;

        public FTPFile()
        {
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
