// Stand-in for the third-party TreeListView control: the rows of a TreeListView or the child rows
// of one of its items, kept in the order of the view's comparer, with the comparer class itself.
using System;
using System.Collections;

namespace System.Windows.Forms
{
    public class TreeListViewItemCollection : IEnumerable
    {
        private ArrayList list = new ArrayList();
        private TreeListView owner;
        private TreeListViewItem parent;

        internal TreeListViewItemCollection(TreeListView owner, TreeListViewItem parent)
        {
            this.owner = owner;
            this.parent = parent;
        }

        internal TreeListViewItem Parent
        {
            get { return parent; }
        }

        internal TreeListView TreeListView
        {
            get { return parent == null ? owner : parent.TreeListView; }
        }

        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>Adds the row among its siblings in the comparer's order, and shows it if its parent is shown expanded.</summary>
        public TreeListViewItem Add(TreeListViewItem item)
        {
            TreeListView tree = TreeListView;
            int k = list.Count;
            if (tree != null)
                while (k > 0 && tree.Comparer.Compare(item, list[k - 1]) < 0) k--;
            list.Insert(k, item);
            item.container = this;
            item.IndentCount = parent == null ? 0 : parent.IndentCount + 1;

            if (tree != null && (parent == null || (parent.IsExpanded && parent.ListView != null)))
            {
                int i;
                if (k > 0)
                {
                    TreeListViewItem prev = (TreeListViewItem)list[k - 1];
                    i = prev.Index + 1 + prev.ShownBelow();
                }
                else
                    i = parent == null ? 0 : parent.Index + 1;
                tree.ShowRow(item, ref i);
            }
            return item;
        }

        public void Clear()
        {
            TreeListView tree = TreeListView;
            if (tree != null)
            {
                if (parent == null)
                    tree.ClearRows();
                else
                    foreach (TreeListViewItem item in list)
                        tree.HideRow(item);
            }
            list.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>Compares two rows by the text of one column; SortOrder.None keeps them in the order added.</summary>
        public class TreeListViewItemCollectionComparer : IComparer
        {
            private int column;
            private SortOrder sortOrder = SortOrder.Ascending;

            public int Column
            {
                get { return column; }
                set { column = value; }
            }

            public SortOrder SortOrder
            {
                get { return sortOrder; }
                set { sortOrder = value; }
            }

            public int Compare(object x, object y)
            {
                if (sortOrder == SortOrder.None) return 0;
                ListViewItem a = (ListViewItem)x, b = (ListViewItem)y;
                string ta = column < a.SubItems.Count ? a.SubItems[column].Text : "";
                string tb = column < b.SubItems.Count ? b.SubItems[column].Text : "";
                int r = String.Compare(ta, tb, StringComparison.CurrentCulture);
                return sortOrder == SortOrder.Descending ? -r : r;
            }
        }
    }
}
