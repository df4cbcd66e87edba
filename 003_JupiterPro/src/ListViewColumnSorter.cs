using System.Collections;
using System.Windows.Forms;

namespace JupiterPro
{
	/// <summary>
	/// Compares two list rows by the text of SortColumn, without regard to case; Order None leaves
	/// the rows as they are.
	/// </summary>
	public class ListViewColumnSorter : IComparer
	{
		private int sortColumn = 0;
		private SortOrder order = SortOrder.None;
		private CaseInsensitiveComparer comparer = new CaseInsensitiveComparer();

		public int Compare(object x, object y)
		{
			int wynik = comparer.Compare(((ListViewItem)x).SubItems[sortColumn].Text, ((ListViewItem)y).SubItems[sortColumn].Text);
			if (order == SortOrder.Ascending)
				return wynik;
			if (order == SortOrder.Descending)
				return -wynik;
			return 0;
		}

		public int SortColumn
		{
			get { return sortColumn; }
			set { sortColumn = value; }
		}

		public SortOrder Order
		{
			get { return order; }
			set { order = value; }
		}
	}
}
