using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// Kind of a Windows update file, found by its extension (the display text). The tag is the
    /// command that runs the file, {0} being its path. From Library on, a configured command line
    /// is appended to that command.
    /// </summary>
    public enum UpdateFileType
    {
        Unknown = 0,
        [EnumDisplay(".reg"), EnumTag("regedit.exe /s \"{0}\"")]
        RegFile,
        [EnumDisplay(".dll"), EnumTag("regsvr32.exe /s \"{0}\"")]
        Library,
        [EnumDisplay(".exe"), EnumTag("\"{0}\"")]
        Exe,
        [EnumDisplay(".bat"), EnumTag("cmd.exe /c \"{0}\"")]
        Bat,
        [EnumDisplay(".msi"), EnumTag("msiexec.exe /i \"{0}\" /qn /norestart")]
        Msi,
        [EnumDisplay(".msu"), EnumTag("wusa.exe \"{0}\" /quiet /norestart")]
        Msu,
        [EnumDisplay(".cab"), EnumTag("dism.exe /online /add-package /packagepath:\"{0}\" /quiet /norestart")]
        Cab,
        [EnumDisplay(".ps1"), EnumTag("powershell.exe -NoProfile -ExecutionPolicy Bypass -File \"{0}\"")]
        Ps1,
        [EnumDisplay(".vbs"), EnumTag("cscript.exe //nologo \"{0}\"")]
        Vbs
    }
}
