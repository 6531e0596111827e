using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Brimelio.Manager.Toolkit.WindowsControlsExtensions
{
    /// <summary>
    /// TreeNode ids are kept as text in TreeNode.Name, so lookups here depend on callers storing a
    /// plain integer there.
    /// </summary>
    public static class TreeViewExtensions
    {
        /// <summary>
        /// Converts the specified x,y location from screen coordinates into client coordinates
        /// </summary>
        /// <param name="treeView">the TreeView to use as the client</param>
        /// <param name="x">the X-coordinate value on the screen</param>
        /// <param name="y">the Y-cordinate value on the screen</param>
        /// <returns>a Point struct containing the client coordinates</returns>
        public static Point PointToClient(this TreeView treeView, int x, int y)
        {
            return treeView.PointToClient(new Point(x, y));
        }

        /// <summary>
        /// Retrieves the numeric id value of a TreeNode
        /// </summary>
        /// <param name="node">the TreeNode from which the id is to be extracted</param>
        /// <returns>the TreeNode's id value, or -1 if not available</returns>
        /// <remarks>The id value and string representation are both stored in the TreeNode.Name property.
        /// If the Name property cannot be successfully converted to an integer, -1 will be returned.</remarks>
        public static int GetId(this TreeNode node)
        {
            int id = -1;
            if (node != null && int.TryParse(node.Name, out id))
            {
                return id;
            }
            // TryParse sets id to 0 when parsing fails, so -1 is returned here instead of id. A
            // null node or a non-numeric Name both give -1.
            return -1;
        }

        /// <summary>
        /// Returns a list of all ancestors of a TreeNode
        /// </summary>
        /// <param name="node">the TreeNode for which ancestors are sought</param>
        /// <returns>a List of all ancestors of the node; will be empty if the node is an orphan</returns>
        /// <remarks>"Ancestors" in this context are TreeNode's that are either the node's parent or its parent's ancestors.
        /// Examples:
        ///     orphan node                         →   (empty list)
        ///     child with no grandparent           →   (list contains parent only)
        ///     child with 3 nested grandparents    →   (list contains parent and all grandparents)
        /// </remarks>
        public static List<TreeNode> GetAncestors(this TreeNode node)
        {
            List<TreeNode> ancestors = new List<TreeNode>();
            // Entries run from the nearest parent outward: index 0 is the immediate parent and the
            // last entry is the root. A null node gives an empty list.
            for (TreeNode n = node; n != null && n.Parent != null; n = n.Parent)
            {
                ancestors.Add(n.Parent);
            }
            return ancestors;
        }

        /// <summary>
        /// Determines whether a node is or has ancestors
        /// </summary>
        /// <param name="node">the node that is to be checked for ancestors</param>
        /// <param name="descendant">the node being researched for a particular ancestor</param>
        /// <returns>TRUE, if the node is the descendent or has the desendent among its ancestors; FALSE, otherwise</returns>
        /// <remarks>see related TreeNode method GetAncestors</remarks>
        public static bool IsAncestorOf(this TreeNode node, TreeNode descendant)
        {
            // Only strict ancestors are matched, because the walk compares each parent with node
            // and never descendant itself. A null descendant gives false.
            for (TreeNode n = descendant; n != null && n.Parent != null; n = n.Parent)
            {
                if (n.Parent == node)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether a node is or has descendants
        /// </summary>
        /// <param name="node">the node that is to be checked for descendants</param>
        /// <param name="ancestor">the node being researched for a particular descendant</param>
        /// <returns>TRUE, if the node is the ancestor or has the ancestor among its descendants; FALSE, otherwise</returns>
        /// <remarks>see related TreeNode method GetAncestors</remarks>
        public static bool IsDescendantOf(this TreeNode node, TreeNode ancestor)
        {
            // Only strict ancestors are matched, because node itself is never compared with
            // ancestor. A null ancestor stops the loop at once and gives false.
            for (TreeNode n = node; ancestor != null && n.Parent != null; n = n.Parent)
            {
                if (n.Parent == ancestor)
                    return true;
            }
            return false;
        }
    }
}
