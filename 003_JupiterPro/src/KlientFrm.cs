/*
 * The form only sequences the cmpDaneKlienta control: validation, the duplicate check and the save
 * all live in that control, called from btnOK_Click in that order.
 */
using System;
using System.Windows.Forms;

namespace JupiterPro
{
	/// <summary>
	/// Dane osoby: cmpDaneKlienta with OK/Anuluj. OK saves the person (a new one when
	/// cmpDaneKlienta.idKlient is unset) and closes only when the data are complete and unique.
	/// </summary>
	public class KlientFrm : System.Windows.Forms.Form
	{
		public cmpDaneKlienta cmpDaneKlienta;
		private System.Windows.Forms.Panel pnlBottom;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnAnuluj;
		private System.ComponentModel.Container components = null;

		public KlientFrm()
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
			this.cmpDaneKlienta = new cmpDaneKlienta();
			this.pnlBottom = new System.Windows.Forms.Panel();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnAnuluj = new System.Windows.Forms.Button();
			this.pnlBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmpDaneKlienta
			// 
			this.cmpDaneKlienta.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cmpDaneKlienta.idKlient = -1;
			this.cmpDaneKlienta.Name = "cmpDaneKlienta";
			this.cmpDaneKlienta.TabIndex = 0;
			// 
			// pnlBottom
			// 
			this.pnlBottom.Controls.Add(this.btnOK);
			this.pnlBottom.Controls.Add(this.btnAnuluj);
			this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlBottom.Name = "pnlBottom";
			this.pnlBottom.Size = new System.Drawing.Size(480, 36);
			this.pnlBottom.TabIndex = 1;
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
			// KlientFrm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnAnuluj;
			this.ClientSize = new System.Drawing.Size(480, 278);
			this.Controls.Add(this.cmpDaneKlienta);
			this.Controls.Add(this.pnlBottom);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "KlientFrm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Dane osoby";
			this.pnlBottom.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// OK has no DialogResult of its own, so after a failed check the dialog stays open
			// with the message shown.
			if( !cmpDaneKlienta.IsDataOk() )
			{
				MessageBox.Show("Proszę uzupełnić lub poprawić zaznaczone pola.", "Uwaga!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if( !cmpDaneKlienta.IsUnique() )
			{
				MessageBox.Show("W bazie danych jest już osoba o podanym numerze NIP lub PESEL.", "Uwaga!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			cmpDaneKlienta.SaveData();
			// Setting DialogResult after SaveData is what closes the modal dialog with OK.
			this.DialogResult = DialogResult.OK;
		}
	}
}
