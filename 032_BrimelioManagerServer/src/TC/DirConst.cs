using Brimelio.Manager.Common.WinClientUpdate;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// Folder names under the manager's share.
    /// </summary>
    public sealed class DirConst : RichEnum<string, DirConst>
    {
        /// <summary>
        /// Repository of the Windows client updates.
        /// </summary>
        public static readonly DirConst WINUPDATES = new DirConst(WinUpdate.WIN_UPDATE_REPOSITORY);

        private DirConst(string value) : base(value) { }
    }
}
