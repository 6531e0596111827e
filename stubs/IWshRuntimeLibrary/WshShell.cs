// Stand-in for the Windows Script Host COM library (IWshRuntimeLibrary), which has no
// counterpart off Windows: the shell object and its shortcut, as MgrShortcut and WshShortcut
// call them. Save writes a Shell Link (.lnk) file with the target, arguments, working folder,
// description and icon held as its string data.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    public interface IWshShortcut
    {
        string FullName { get; }
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string Description { get; set; }
        string Hotkey { get; set; }
        string IconLocation { get; set; }
        int WindowStyle { get; set; }
        string WorkingDirectory { get; set; }
        void Save();
    }

    public class WshShellClass : WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcutClass(Path.GetFullPath(PathLink));
        }
    }

    public class WshShortcutClass : IWshShortcut
    {
        public WshShortcutClass(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public string TargetPath { get; set; } = "";
        public string Arguments { get; set; } = "";
        public string Description { get; set; } = "";
        public string Hotkey { get; set; } = "";
        public string IconLocation { get; set; } = "";
        public int WindowStyle { get; set; } = 1;
        public string WorkingDirectory { get; set; } = "";

        public void Save()
        {
            // Link flags: HasName, HasRelativePath, HasWorkingDir, HasArguments, HasIconLocation, IsUnicode.
            int flags = 0x04 | 0x08 | 0x10 | 0x20 | 0x40 | 0x80;
            string icon = IconLocation ?? "";
            int iconIndex = 0;
            int comma = icon.LastIndexOf(',');
            if (comma > 0 && int.TryParse(icon.Substring(comma + 1), out iconIndex))
                icon = icon.Substring(0, comma);

            using (var writer = new BinaryWriter(File.Create(FullName), Encoding.Unicode))
            {
                writer.Write(0x4C);
                writer.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                writer.Write(flags);
                writer.Write(0);                // file attributes
                writer.Write(new byte[24]);     // creation, access and write times
                writer.Write(0);                // file size
                writer.Write(iconIndex);
                writer.Write(WindowStyle);
                writer.Write((short)0);         // hot key
                writer.Write(new byte[10]);     // reserved
                foreach (string text in new[] { Description, TargetPath, WorkingDirectory, Arguments, icon })
                {
                    string value = text ?? "";
                    writer.Write((ushort)value.Length);
                    writer.Write(Encoding.Unicode.GetBytes(value));
                }
            }
        }
    }
}
