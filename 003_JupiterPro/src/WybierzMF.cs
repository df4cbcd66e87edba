/*
 * Chooses one company by position from a Ministry of Finance export. The caller loads the rows,
 * and btnPlik can replace them with the companies of another file. The chosen position reaches the
 * caller through nr_firmy, which OK sets and Cancel zeroes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace JupiterPro
{
	/// <summary>
	/// Picks a company from a Ministry of Finance export file. The caller fills listView1 (Tag =
	/// 1-based position) and the labels; nr_firmy holds the chosen position, 0 after Cancel. MFDoc
	/// is set only when the user opened another file here.
	/// </summary>
	public class WybierzMF : Form
	{
		public ListView listView1;
		public Button button1;
		public Label label1;
		public Label label2;
		public TextBox textBox1;
		public XmlDocument MFDoc = null;
		public int nr_firmy = 0;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private Button button2;
		private Button btnPlik;

		public WybierzMF()
		{
			InitializeComponent();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			if (listView1.SelectedItems.Count == 0)
			{
				MessageBox.Show("Proszę najpierw wybrać firmę z listy");
				return;
			}
			// The cast requires the caller to store an int in each Tag, like the positions btnPlik
			// assigns.
			nr_firmy = (int)listView1.SelectedItems[0].Tag;
			DialogResult = DialogResult.OK;
		}

		private void button2_Click(object sender, EventArgs e)
		{
			nr_firmy = 0;
		}

		/// <summary>
		/// Opens another export file and lists its companies in place of the caller's.
		/// </summary>
		private void btnPlik_Click(object sender, EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.CheckFileExists = true;
			ofd.Filter = "Pliki danych MF *.mfexp |*.mfexp|Pliki danych MF *.xml |*.xml|Wszystkie pliki *.* |*.*";
			if (ofd.ShowDialog(this) != DialogResult.OK)
				return;
			XmlDocument doc = new XmlDocument();
			// With no resolver, references in the file to external resources are not fetched while
			// loading.
			doc.XmlResolver = null;
			try
			{
				doc.Load(ofd.FileName);
			}
			catch (Exception)
			{
				// Any read or parse failure gets the same message as a file that lacks
				// eksport/firmy.
				doc = null;
			}
			if (doc == null || doc.SelectSingleNode("eksport/firmy") == null)
			{
				MessageBox.Show("Wybrany plik nie jest poprawnym plikiem z danymi MF", "Uwaga!");
				return;
			}
			MFDoc = doc;
			textBox1.Text = ofd.FileName;
			listView1.Items.Clear();
			int i = 0;
			foreach (XmlNode node in doc.SelectNodes("eksport/firmy/*"))
			{
				ListViewItem pozycja = new ListViewItem(Wartosc(node, "nazwa"));
				// Pre-increment makes positions 1-based: the first child under eksport/firmy gets
				// 1, leaving 0 free to mean no choice.
				pozycja.Tag = ++i;
				pozycja.SubItems.Add(Wartosc(node, "rodzaj działalności"));
				listView1.Items.Add(pozycja);
			}
			button1.Enabled = i > 0;
		}

		private static string Wartosc(XmlNode node, string nazwa)
		{
			// Looks for a wielkosc child whose nazwa attribute equals the given name; a missing
			// field yields an empty string.
			XmlNode n = node.SelectSingleNode("wielkosc[@nazwa='" + nazwa + "']");
			return n != null ? n.InnerText : "";
		}

		private void InitializeComponent()
		{
			label1 = new Label();
			label2 = new Label();
			textBox1 = new TextBox();
			listView1 = new ListView();
			columnHeader1 = new ColumnHeader();
			columnHeader2 = new ColumnHeader();
			button1 = new Button();
			button2 = new Button();
			btnPlik = new Button();
			SuspendLayout();
			label1.Location = new Point(8, 8);
			label1.Size = new Size(440, 16);
			label1.Name = "label1";
			textBox1.Location = new Point(8, 28);
			textBox1.Size = new Size(360, 20);
			textBox1.ReadOnly = true;
			textBox1.Name = "textBox1";
			btnPlik.Location = new Point(373, 27);
			btnPlik.Name = "btnPlik";
			btnPlik.Text = "Inny plik...";
			btnPlik.Click += new EventHandler(btnPlik_Click);
			columnHeader1.Text = "Nazwa";
			columnHeader1.Width = 260;
			columnHeader2.Text = "Rodzaj działalności";
			columnHeader2.Width = 160;
			listView1.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
			listView1.FullRowSelect = true;
			listView1.GridLines = true;
			listView1.HideSelection = false;
			listView1.MultiSelect = false;
			listView1.View = View.Details;
			listView1.Location = new Point(8, 56);
			listView1.Size = new Size(440, 180);
			listView1.Name = "listView1";
			listView1.DoubleClick += new EventHandler(button1_Click);
			label2.Location = new Point(8, 244);
			label2.Size = new Size(270, 16);
			label2.Name = "label2";
			button1.Location = new Point(292, 240);
			button1.Name = "button1";
			button1.Text = "OK";
			button1.Click += new EventHandler(button1_Click);
			button2.DialogResult = DialogResult.Cancel;
			button2.Location = new Point(373, 240);
			button2.Name = "button2";
			button2.Text = "Cancel";
			button2.Click += new EventHandler(button2_Click);
			AcceptButton = button1;
			CancelButton = button2;
			ClientSize = new Size(456, 272);
			Controls.AddRange(new Control[] { label1, textBox1, btnPlik, listView1, label2, button1, button2 });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "WybierzMF";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Wybierz firmę";
			ResumeLayout(false);
		}
	}
}
