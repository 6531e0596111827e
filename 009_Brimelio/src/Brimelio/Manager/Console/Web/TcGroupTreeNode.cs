/*
 * Wraps a ThinClientGroup as a tree node that exposes id, label and children. Nodes are compared
 * by value: the group's Id, Name and ClientCount must match, and the child lists must be equal
 * element by element, which recurses through the whole subtree.
 */
namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using Brimelio.Manager.Common;

    [Serializable]
    public class TcGroupTreeNode : IEquatable<TcGroupTreeNode>
    {
        #region Variables
        public ThinClientGroup Group = new ThinClientGroup();
        protected List<TcGroupTreeNode> _children = new List<TcGroupTreeNode>();
        #endregion

        #region Properties
        public int id
        {
            // A node whose Group is null reports id 0.
            get { return (Group != null) ? Group.Id : 0; }
        }
        public string label
        {
            // Built by ToString, so a group named "Lab" with ClientCount 3 shows "Lab (3)", and
            // with a count of 0 shows just "Lab". A null Group gives "<Unknown>".
            get { return this.ToString(); }
            // Null, empty or whitespace labels are ignored. Any other value becomes the group's
            // name exactly as given.
            set { if (!String.IsNullOrWhiteSpace(value)) { Group.Name = value; } }
        }
        public List<TcGroupTreeNode> children
        {
            get { return _children; }
            set { _children = value; }
        }
        #endregion

        #region Constructors
        public TcGroupTreeNode(ThinClientGroup group) { this.Group = group; }
        #endregion

        #region Methods
        public override bool Equals(object obj)
        {
            return ((obj is TcGroupTreeNode) && (Equals(obj as TcGroupTreeNode)));
        }
        public bool Equals(TcGroupTreeNode other)
        {
            if (Group == null)
            {
                if (other.Group == null) { return true; }
                else { return false; }
            }
            else
            {
                if (other == null) { return false; }
                else if ((Group.Id.Equals(other.Group.Id))
                    && (Group.Name.Equals(other.Group.Name))
                    && (Group.ClientCount.Equals(other.Group.ClientCount))
                    )
                {
                    // SequenceEqual calls Equals on each pair of children in order, so the same
                    // children in a different order compare unequal.
                    return children.SequenceEqual(other.children);
                }
            }
            return false;
        }
        public static bool operator ==(TcGroupTreeNode a, TcGroupTreeNode b)
        {
            // The same reference, including both null, counts as equal. Exactly one null counts as
            // unequal before Equals is ever reached.
            if (System.Object.ReferenceEquals(a, b)) { return true; }

            if (((object)a == null) || ((object)b == null)) { return false; }

            return a.Equals(b);
        }
        public static bool operator !=(TcGroupTreeNode a, TcGroupTreeNode b)
        {
            return !(a == b);
        }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString()
        {
            return ((Group != null) ? Group.Name + ((Group.ClientCount > 0) ? String.Format(" ({0})", Group.ClientCount) : "") : "<Unknown>");
        }
        #endregion
    }
}
