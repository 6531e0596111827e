/*
 * Rewrites names, with separate methods for files and for directories.
 */
namespace ICSharpCode.SharpZipLib.Core
{
    public interface INameTransform
    {
        string TransformFile(string name);

        string TransformDirectory(string name);
    }
}
