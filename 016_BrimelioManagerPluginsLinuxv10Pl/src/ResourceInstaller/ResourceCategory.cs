using System.Collections.Generic;
using System.IO;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.ResourceInstaller
{
    /// <summary>
    /// One kind of file the installer puts on the share for Linux clients: its folder name, the
    /// extensions it takes (others are skipped, and so are the names in Exceptions), and the files
    /// chosen so far. ImageIndex also picks the header title and description.
    /// </summary>
    public class ResourceCategory
    {
        public string Name { get; private set; }
        public string DisplayName { get; private set; }
        public int ImageIndex { get; private set; }
        public string Filter { get; private set; }
        public bool Multiselect { get; private set; }
        public List<string> Extensions { get; private set; }
        public List<string> Exceptions { get; private set; }
        public List<FileInfo> FileList { get; private set; }

        private ResourceCategory(string name, string displayName, int imageIndex, string filter, bool multiselect, params string[] extensions)
        {
            Name = name;
            DisplayName = displayName;
            ImageIndex = imageIndex;
            Filter = filter;
            Multiselect = multiselect;
            Extensions = new List<string>(extensions);
            Exceptions = new List<string>();
            FileList = new List<FileInfo>();
        }

        /// <summary>
        /// New lists each call, in the order of the installer's tree.
        /// </summary>
        public static List<ResourceCategory> GetCategories()
        {
            return new List<ResourceCategory>
            {
                new ResourceCategory("certs", "Certificates", 0, "Certificates (*.crt;*.pem;*.cer)|*.crt;*.pem;*.cer", true, ".crt", ".pem", ".cer"),
                new ResourceCategory("ppd", "Printer Drivers", 1, "Printer drivers (*.ppd;*.gz)|*.ppd;*.gz", true, ".ppd", ".gz"),
                new ResourceCategory("wp", "Wallpaper", 2, "Images (*.jpg;*.png)|*.jpg;*.png", false, ".jpg", ".png"),
                new ResourceCategory("deskimage", "Desktop Image", 3, "Images (*.jpg;*.png)|*.jpg;*.png", false, ".jpg", ".png"),
            };
        }
    }
}
