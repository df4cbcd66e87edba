// Stand-in for the third-party TreeListView control (namespace System.Windows.Forms) that
// cmpListaRozliczen uses: a details ListView whose rows hold child rows. A row's children are
// shown under it while it is expanded and taken out of the list while it is collapsed; a click on
// the row's icon or the Right/Left key expands or collapses it, after BeforeExpand/BeforeCollapse.
using System;
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public delegate void TreeListViewCancelEventHandler(object sender, TreeListViewCancelEventArgs e);

    public class TreeListViewCancelEventArgs : CancelEventArgs
    {
        public TreeListViewItem Item;

        public TreeListViewCancelEventArgs(TreeListViewItem item)
        {
            Item = item;
        }
    }

    public class TreeListView : ListView
    {
        private TreeListViewItemCollection items;

        public event TreeListViewCancelEventHandler BeforeExpand;
        public event TreeListViewCancelEventHandler BeforeCollapse;

        /// <summary>Orders the rows among their siblings as they are added.</summary>
        public TreeListViewItemCollection.TreeListViewItemCollectionComparer Comparer = new TreeListViewItemCollection.TreeListViewItemCollectionComparer();

        public TreeListView()
        {
            View = View.Details;
            FullRowSelect = true;
            items = new TreeListViewItemCollection(this, null);
        }

        /// <summary>The top-level rows.</summary>
        public new TreeListViewItemCollection Items
        {
            get { return items; }
        }

        internal bool OnBefore(TreeListViewItem item, bool expand)
        {
            TreeListViewCancelEventArgs e = new TreeListViewCancelEventArgs(item);
            TreeListViewCancelEventHandler h = expand ? BeforeExpand : BeforeCollapse;
            if (h != null) h(this, e);
            return !e.Cancel;
        }

        /// <summary>Puts the row and its shown descendants into the list from position i on.</summary>
        internal void ShowRow(TreeListViewItem item, ref int i)
        {
            base.Items.Insert(i++, item);
            if (item.IsExpanded)
                foreach (TreeListViewItem child in item.Items)
                    ShowRow(child, ref i);
        }

        internal void HideRow(TreeListViewItem item)
        {
            if (item.ListView == null) return;
            base.Items.Remove(item);
            foreach (TreeListViewItem child in item.Items)
                HideRow(child);
        }

        internal void ClearRows()
        {
            base.Items.Clear();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            TreeListViewItem item = GetItemAt(e.X, e.Y) as TreeListViewItem;
            if (item != null && item.Items.Count > 0 && e.Button == MouseButtons.Left &&
                e.X < item.GetBounds(ItemBoundsPortion.Icon).Right)
            {
                if (item.IsExpanded) item.Collapse(); else item.Expand();
            }
            base.OnMouseDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            TreeListViewItem item = FocusedItem as TreeListViewItem;
            if (item != null && e.KeyCode == Keys.Right) item.Expand();
            if (item != null && e.KeyCode == Keys.Left) item.Collapse();
            base.OnKeyDown(e);
        }
    }

    public class TreeListViewItem : ListViewItem
    {
        private TreeListViewItemCollection items;
        private bool expanded;
        internal TreeListViewItemCollection container;

        public TreeListViewItem()
        {
            items = new TreeListViewItemCollection(null, this);
        }

        /// <summary>The child rows.</summary>
        public TreeListViewItemCollection Items
        {
            get { return items; }
        }

        public bool IsExpanded
        {
            get { return expanded; }
        }

        public TreeListViewItem Parent
        {
            get { return container == null ? null : container.Parent; }
        }

        public TreeListView TreeListView
        {
            get { return container == null ? null : container.TreeListView; }
        }

        public void Expand()
        {
            TreeListView tree = TreeListView;
            if (expanded || tree == null || !tree.OnBefore(this, true)) return;
            expanded = true;
            if (ListView == null) return;
            int i = Index + 1;
            foreach (TreeListViewItem child in items)
                tree.ShowRow(child, ref i);
        }

        public void Collapse()
        {
            TreeListView tree = TreeListView;
            if (!expanded || tree == null || !tree.OnBefore(this, false)) return;
            expanded = false;
            foreach (TreeListViewItem child in items)
                tree.HideRow(child);
        }

        /// <summary>How many rows the item's shown descendants take under it.</summary>
        internal int ShownBelow()
        {
            int n = 0;
            if (expanded)
                foreach (TreeListViewItem child in items)
                    n += 1 + child.ShownBelow();
            return n;
        }
    }
}
