// Stand-in for DevComponents AdvTree (namespace DevComponents.AdvTree; not served here):
// a WinForms TreeView with check boxes. Node.FullPath joins the ancestors' texts with ';'.
// AfterCheck is raised for every change of Node.Checked, made by the user or in code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace DevComponents.AdvTree
{
    public class AdvTree : TreeView
    {
        private bool m_bCheckingInCode;

        public AdvTree()
        {
            CheckBoxes = true;
            Nodes = new NodeCollection(base.Nodes);
        }

        public new NodeCollection Nodes { get; }

        /// <summary>When set, NodeCollection.Sort sorts the children of every node too.</summary>
        public bool DeepSort { get; set; }

        public Image CheckBoxImageChecked { get; set; }
        public Image CheckBoxImageUnChecked { get; set; }
        public ElementStyle NodeStyle { get; set; }
        public ElementStyle NodeStyleSelected { get; set; }

        public new event EventHandler<AdvTreeCellEventArgs> AfterCheck;
        public event EventHandler<TreeNodeMouseEventArgs> NodeClick;

        /// <summary>First node with the given text, the top level first, then each deeper level.</summary>
        public Node FindNodeByText(string p_strText)
        {
            List<Node> level = Nodes.ToList();
            while (level.Count > 0)
            {
                Node found = level.FirstOrDefault(n => n.Text == p_strText);
                if (found != null) return found;
                level = level.SelectMany(n => n.Nodes).ToList();
            }
            return null;
        }

        internal void SetChecked(Node p_Node, bool p_bValue)
        {
            m_bCheckingInCode = true;
            try { p_Node.BaseChecked = p_bValue; }
            finally { m_bCheckingInCode = false; }
            AfterCheck?.Invoke(this, new AdvTreeCellEventArgs(new Cell(p_Node)));
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            if (!m_bCheckingInCode && e.Node is Node node)
                AfterCheck?.Invoke(this, new AdvTreeCellEventArgs(new Cell(node)));
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            if (e.Node is Node node) NodeClick?.Invoke(this, new TreeNodeMouseEventArgs(node, e.Button, e.Clicks, e.X, e.Y));
        }
    }

    public class Node : TreeNode
    {
        public Node()
        {
            Nodes = new NodeCollection(base.Nodes);
        }

        public new NodeCollection Nodes { get; }

        public new bool Checked
        {
            get { return base.Checked; }
            set
            {
                if (base.Checked == value) return;
                if (TreeView is AdvTree tree) tree.SetChecked(this, value);
                else base.Checked = value;
            }
        }

        internal bool BaseChecked { set { base.Checked = value; } }

        public CheckState CheckState
        {
            get { return Checked ? CheckState.Checked : CheckState.Unchecked; }
            // Indeterminate is stored as checked, and the getter never returns Indeterminate,
            // whereas AdvTree keeps a node's indeterminate state.
            set { Checked = value != CheckState.Unchecked; }
        }

        /// <summary>
        /// Only stored here, along with CheckBoxStyle: every node shows a plain check box because
        /// the tree sets CheckBoxes. In AdvTree, a false CheckBoxVisible hides the node's box, and
        /// the RadioButton style draws a radio button.
        /// </summary>
        public bool CheckBoxVisible { get; set; } = true;
        public eCheckBoxStyle CheckBoxStyle { get; set; }
        public string AccessibleName { get; set; }
        public string Tooltip { get { return ToolTipText; } set { ToolTipText = value; } }

        /// <summary>Texts of the node and its ancestors, outermost first, joined with ';'.</summary>
        public new string FullPath
        {
            get { return Parent is Node parent ? parent.FullPath + ";" + Text : Text; }
        }
    }

    public class NodeCollection : IEnumerable<Node>
    {
        private readonly TreeNodeCollection m_Inner;

        internal NodeCollection(TreeNodeCollection p_Inner)
        {
            m_Inner = p_Inner;
        }

        public Node this[int index] { get { return (Node)m_Inner[index]; } }

        public int Count { get { return m_Inner.Count; } }

        public int Add(Node p_Node) { return m_Inner.Add(p_Node); }

        /// <summary>Orders the nodes by text; with AdvTree.DeepSort the whole subtree too.</summary>
        public void Sort()
        {
            Node[] sorted = this.OrderBy(n => n.Text, StringComparer.CurrentCultureIgnoreCase).ToArray();
            bool[] expanded = sorted.Select(n => n.IsExpanded).ToArray();
            m_Inner.Clear();
            m_Inner.AddRange(sorted);
            for (int i = 0; i < sorted.Length; i++)
            {
                if (expanded[i]) sorted[i].Expand();
                if ((sorted[i].TreeView as AdvTree)?.DeepSort == true) sorted[i].Nodes.Sort();
            }
        }

        public IEnumerator<Node> GetEnumerator() { return m_Inner.Cast<Node>().GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>The check-box cell of a node.</summary>
    public class Cell
    {
        public Cell(Node p_Parent) { Parent = p_Parent; }

        public Node Parent { get; }

        public bool Checked { get { return Parent.Checked; } set { Parent.Checked = value; } }
    }

    public class AdvTreeCellEventArgs : EventArgs
    {
        public AdvTreeCellEventArgs(Cell p_Cell) { Cell = p_Cell; }

        public Cell Cell { get; }
    }

    public class TreeNodeMouseEventArgs : MouseEventArgs
    {
        public TreeNodeMouseEventArgs(Node p_Node, MouseButtons p_Button, int p_iClicks, int p_iX, int p_iY)
            : base(p_Button, p_iClicks, p_iX, p_iY, 0)
        {
            Node = p_Node;
        }

        public Node Node { get; }
    }

    /// <summary>Lines between nodes: the TreeView draws its own, so this holds nothing.</summary>
    public class NodeConnector : System.ComponentModel.Component
    {
    }
}

namespace DevComponents.AdvTree.Utilities { internal static class NamespaceAnchor { } }

namespace DevComponents.Tree { internal static class NamespaceAnchor { } }
