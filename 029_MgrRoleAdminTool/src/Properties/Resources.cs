using System.Drawing;

namespace MgrRoleAdminTool.Properties
{
    /// <summary>
    /// The tool's images. The image files are not part of the source, so each is a blank
    /// (transparent) placeholder of the size the forms show it at.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap audit_log => Blank(16, 16);
        internal static Bitmap clear_search => Blank(16, 16);
        internal static Bitmap data_reset => Blank(16, 16);
        internal static Bitmap gear => Blank(16, 16);
        internal static Bitmap member_add => Blank(16, 16);
        internal static Bitmap member_remove => Blank(16, 16);
        internal static Bitmap priv_copy => Blank(16, 16);
        internal static Bitmap priv_paste => Blank(16, 16);
        internal static Bitmap role_add => Blank(16, 16);
        internal static Bitmap role_reload => Blank(16, 16);
        internal static Bitmap role_remove => Blank(16, 16);
        internal static Bitmap search_log => Blank(16, 16);
        internal static Bitmap small_logo_white_letters_transparent => Blank(104, 56);

        private static Bitmap Blank(int width, int height)
        {
            return new Bitmap(width, height);
        }
    }
}
