/*
 * Rows of lvKlienci are the working copy: Dodaj writes a person into a row with the id in Tag, the
 * buttons add, remove or change the relation in column 4, and ListaKlientow turns the rows back
 * into Klient_base items. Both directions rely on the column order set in Dodaj.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace JupiterPro
{
	/// <summary>
	/// Edits the persons linked to a company and their relation ("właściciel" or "pracownik").
	/// Nothing is written here: the caller takes ListaKlientow() after OK and saves it with the
	/// company. A sole proprietorship (dg) may have only one owner.
	/// </summary>
	public class KlienciFirmy : Form
	{
		public bool dg = false;
		public int id_firmy = -1;
		private ListView lvKlienci;
		private Button btnDodaj;
		private Button btnUsun;
		private Button btnWlasciciel;
		private Button btnPracownik;
		private Button btnOK;
		private Button btnAnuluj;

		public KlienciFirmy()
		{
			InitializeComponent();
		}

		public void FillList(ArrayList klienci)
		{
			lvKlienci.Items.Clear();
			foreach (Klient_base k_b in klienci)
				Dodaj(k_b);
		}

		public ArrayList ListaKlientow()
		{
			ArrayList resultlst = new ArrayList();
			// The constructor takes the identifier from column 5 before the relation from column
			// 4, the same argument order btnDodaj_Click uses.
			foreach (ListViewItem li in lvKlienci.Items)
				resultlst.Add(new Klient_base((int)li.Tag, li.Text, li.SubItems[1].Text, li.SubItems[2].Text, li.SubItems[3].Text,
					li.SubItems[5].Text, li.SubItems[4].Text));
			return resultlst;
		}

		private void Dodaj(Klient_base k_b)
		{
			// Column indices follow from this order: 1 nazwisko, 2 NIP, 3 PESEL, 4 relation, 5 tax
			// identifier, the last in a zero-width, hidden column.
			ListViewItem lvi = new ListViewItem(k_b.imie);
			lvi.Tag = k_b.id;
			lvi.SubItems.Add(k_b.nazwisko);
			lvi.SubItems.Add(k_b.nip);
			lvi.SubItems.Add(k_b.pesel);
			lvi.SubItems.Add(k_b.powiazanie);
			lvi.SubItems.Add(k_b.IdentyfikatorPodatkowy);
			lvKlienci.Items.Add(lvi);
		}

		private void btnDodaj_Click(object sender, EventArgs e)
		{
			WybierzOsobe wo = new WybierzOsobe();
			wo.GetDbList();
			if (wo.ShowDialog(this) != DialogResult.OK)
				return;
			// A person already listed, matched by the id in Tag, is not added twice; a new one
			// starts as an employee.
			foreach (ListViewItem li in lvKlienci.Items)
				if ((int)li.Tag == wo.IdOsoby)
					return;
			KlientData k = new KlientData(wo.IdOsoby);
			Dodaj(new Klient_base(k.Id, k.sImie, k.sNazwisko, k.sNIP, k.sPesel, k.cIdentyfikatorPodatkowy.ToString().Trim(), "pracownik"));
		}

		private void btnUsun_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem li in lvKlienci.SelectedItems)
				lvKlienci.Items.Remove(li);
		}

		private void UstawPowiazanie(string powiazanie)
		{
			// With dg set and two rows chosen as owner, the second pass demotes the first again,
			// so only the last selected row stays owner.
			foreach (ListViewItem li in lvKlienci.SelectedItems)
			{
				// A sole proprietorship keeps a single owner: the previous one becomes an employee.
				if (dg && powiazanie == "właściciel")
					foreach (ListViewItem inny in lvKlienci.Items)
						if (inny.SubItems[4].Text == powiazanie)
							inny.SubItems[4].Text = "pracownik";
				li.SubItems[4].Text = powiazanie;
			}
		}

		private void InitializeComponent()
		{
			lvKlienci = new ListView();
			btnDodaj = new Button();
			btnUsun = new Button();
			btnWlasciciel = new Button();
			btnPracownik = new Button();
			btnOK = new Button();
			btnAnuluj = new Button();
			SuspendLayout();
			lvKlienci.Columns.Add("Imię", 90);
			lvKlienci.Columns.Add("Nazwisko", 120);
			lvKlienci.Columns.Add("NIP", 95);
			lvKlienci.Columns.Add("PESEL", 85);
			lvKlienci.Columns.Add("Powiązanie", 80);
			lvKlienci.Columns.Add("Id. podatkowy", 0);
			lvKlienci.FullRowSelect = true;
			lvKlienci.GridLines = true;
			lvKlienci.HideSelection = false;
			lvKlienci.View = View.Details;
			lvKlienci.Location = new Point(8, 8);
			lvKlienci.Size = new Size(480, 240);
			lvKlienci.Name = "lvKlienci";
			btnDodaj.Location = new Point(8, 256);
			btnDodaj.Text = "Dodaj";
			btnDodaj.Click += new EventHandler(btnDodaj_Click);
			btnUsun.Location = new Point(89, 256);
			btnUsun.Text = "Usuń";
			btnUsun.Click += new EventHandler(btnUsun_Click);
			btnWlasciciel.Location = new Point(170, 256);
			btnWlasciciel.Size = new Size(80, 23);
			btnWlasciciel.Text = "Właściciel";
			btnWlasciciel.Click += new EventHandler(delegate { UstawPowiazanie("właściciel"); });
			btnPracownik.Location = new Point(255, 256);
			btnPracownik.Size = new Size(80, 23);
			btnPracownik.Text = "Pracownik";
			btnPracownik.Click += new EventHandler(delegate { UstawPowiazanie("pracownik"); });
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(332, 292);
			btnOK.Text = "OK";
			btnAnuluj.DialogResult = DialogResult.Cancel;
			btnAnuluj.Location = new Point(413, 292);
			btnAnuluj.Text = "Anuluj";
			AcceptButton = btnOK;
			CancelButton = btnAnuluj;
			ClientSize = new Size(496, 324);
			Controls.AddRange(new Control[] { lvKlienci, btnDodaj, btnUsun, btnWlasciciel, btnPracownik, btnOK, btnAnuluj });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "KlienciFirmy";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
		}
	}
}
