using System.Collections.Generic;
using System.Windows.Forms;

namespace Brimelio.Manager.Toolkit.WindowsControlsExtensions
{
    public static class TreeNodeCollectionExtensions
    {
        /// <summary>
        /// Every node of the collection and, below each, all of its descendants, depth first in
        /// tree order.
        /// </summary>
        public static IEnumerable<TreeNode> Descendants(this TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in node.Nodes.Descendants())
                    yield return child;
            }
        }
    }
}
