/*
 * A dialog for editing one company through cmpDaneFirmy. btnOK_Click checks, in order, data
 * validity, NIP uniqueness, and the owner of a sole proprietorship. It stops at the first failure
 * with a warning and leaves the dialog open. Only when all checks pass does it save and set
 * DialogResult.OK. Anuluj closes through DialogResult.Cancel without saving.
 */
using System;
using System.Windows.Forms;

namespace JupiterPro
{
	/// <summary>
	/// Dane firmy: cmpDaneFirmy with OK/Anuluj and the GUS lookup by NIP. OK saves the company (a
	/// new one when cmpDaneFirmy.idFirma is unset) and closes only when the data are complete,
	/// the NIP is unique and a sole proprietorship has its owner.
	/// </summary>
	public class FirmaFrm : System.Windows.Forms.Form
	{
		public cmpDaneFirmy cmpDaneFirmy;
		private System.Windows.Forms.Panel pnlBottom;
		private System.Windows.Forms.Button btnGUS;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnAnuluj;
		private System.ComponentModel.Container components = null;

		public FirmaFrm()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.cmpDaneFirmy = new cmpDaneFirmy();
			this.pnlBottom = new System.Windows.Forms.Panel();
			this.btnGUS = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnAnuluj = new System.Windows.Forms.Button();
			this.pnlBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmpDaneFirmy
			// 
			this.cmpDaneFirmy.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cmpDaneFirmy.idFirma = -1;
			this.cmpDaneFirmy.Name = "cmpDaneFirmy";
			this.cmpDaneFirmy.TabIndex = 0;
			// 
			// pnlBottom
			// 
			this.pnlBottom.Controls.Add(this.btnGUS);
			this.pnlBottom.Controls.Add(this.btnOK);
			this.pnlBottom.Controls.Add(this.btnAnuluj);
			this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlBottom.Name = "pnlBottom";
			this.pnlBottom.Size = new System.Drawing.Size(480, 36);
			this.pnlBottom.TabIndex = 1;
			// 
			// btnGUS
			// 
			this.btnGUS.Location = new System.Drawing.Point(8, 6);
			this.btnGUS.Name = "btnGUS";
			this.btnGUS.Size = new System.Drawing.Size(140, 24);
			this.btnGUS.TabIndex = 2;
			this.btnGUS.Text = "Pobierz dane z GUS";
			this.btnGUS.Click += new System.EventHandler(this.btnGUS_Click);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(288, 6);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(88, 24);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnAnuluj
			// 
			this.btnAnuluj.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnAnuluj.Location = new System.Drawing.Point(384, 6);
			this.btnAnuluj.Name = "btnAnuluj";
			this.btnAnuluj.Size = new System.Drawing.Size(88, 24);
			this.btnAnuluj.TabIndex = 1;
			this.btnAnuluj.Text = "Anuluj";
			// 
			// FirmaFrm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnAnuluj;
			this.ClientSize = new System.Drawing.Size(480, 278);
			this.Controls.Add(this.cmpDaneFirmy);
			this.Controls.Add(this.pnlBottom);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FirmaFrm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Dane firmy";
			this.pnlBottom.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void btnGUS_Click(object sender, System.EventArgs e)
		{
			// Only calls cmpDaneFirmy.LoadData; nothing is saved until OK.
			cmpDaneFirmy.LoadData();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if( !cmpDaneFirmy.IsDataOk() )
			{
				MessageBox.Show("Proszę uzupełnić lub poprawić zaznaczone pola.", "Uwaga!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if( !cmpDaneFirmy.IsUnique() )
			{
				MessageBox.Show("W bazie danych jest już firma o podanym numerze NIP.", "Uwaga!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// A sole proprietorship needs its owner, as a new return checks (cmpListaRozliczen).
			if( cmpDaneFirmy.cmbFormaPrawna.Value == "jednoosobowa działalność gospodarcza" && cmpDaneFirmy.WlascicielCnt() == 0 )
			{
				MessageBox.Show("Forma prawna firmy to jednoosobowa działalność gospodarcza - nie wybrano osoby będącej właścicielem.\nWybierz lub dodaj osobę oraz określ powiązanie z firmą \"właściciel\"",
					"Uwaga!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// Switches to the tab at index 2, the third one, so the user can link the owner.
				cmpDaneFirmy.tabControl1.SelectedIndex = 2;
				return;
			}
			cmpDaneFirmy.SaveData();
			// btnOK has no DialogResult of its own, so setting it here is what closes a form shown
			// with ShowDialog.
			this.DialogResult = DialogResult.OK;
		}
	}
}
