/*
 * A help window that hosts a web browser control and watches each navigation before it happens. An
 * address with the return prefix hands an organization identifier and its name back through oppKRS
 * and oppNazwa, then closes with OK. Two fixed addresses each open another window of this type on
 * a local page. One address closes the window with Cancel, and any other address loads as usual.
 * The window starts TopMost and stays on top only until its second deactivation.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using AxSHDocVw;
using SHDocVw;
using mshtml;
using System.Resources;

namespace JupiterPro
{
	public partial class PomocFrm : Form
	{
		/// <summary>
		/// Maps identifiers, which are the last path segment of a return address, to the
		/// organization names given back in oppNazwa.
		/// </summary>
		private Hashtable sponsorzy = new Hashtable();
		
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		public string oppKRS = "", oppNazwa = "";
		private PomocFrm second;


		private int cnt;
		private System.ComponentModel.Container components = null;

		public PomocFrm()
		{
			InitializeComponent();
			sponsorzy.Add("207304", "STOWARZYSZENIE U SIEMACHY");
			sponsorzy.Add("120960", "STOWARZYSZENIE PRACOWNIA NA RZECZ WSZYSTKICH ISTOT");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PomocFrm));
			this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
			this.SuspendLayout();
			// 
			// axWebBrowser1
			// 
			this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axWebBrowser1.Enabled = true;
			this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
			this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
			this.axWebBrowser1.Size = new System.Drawing.Size(642, 472);
			this.axWebBrowser1.TabIndex = 2;
			this.axWebBrowser1.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.axWebBrowser1_DocumentComplete_1);
			this.axWebBrowser1.BeforeNavigate2 += new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(this.axWebBrowser1_BeforeNavigate2);
			// 
			// PomocFrm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(642, 472);
			this.Controls.Add(this.axWebBrowser1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimizeBox = false;
			this.Name = "PomocFrm";
			this.Text = "Pomoc";
			this.TopMost = true;
			this.Activated += new System.EventHandler(this.PomocFrm_Activated);
			this.Deactivate += new System.EventHandler(this.PomocFrm_Deactivate);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);
		}

		private void PomocFrm_Deactivate(object sender, System.EventArgs e)
		{
			// The first deactivation leaves TopMost set, and every deactivation after it turns
			// TopMost off.
			cnt++;
			if(cnt > 1)
				TopMost = false;
		}

		private void PomocFrm_Activated(object sender, System.EventArgs e)
		{
		
		}

		private void axWebBrowser1_DocumentComplete_1(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			axWebBrowser1.Silent = true;
		}

		private void axWebBrowser1_BeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
		{
			if(e.uRL.ToString().StartsWith("http://return-modal-result.vendor.example/"))
			{
				string address = e.uRL.ToString().Trim();
				// The text after the last slash becomes the key, and the returned identifier gets
				// four zeros in front. For example, a URL ending in "/207304" gives oppKRS
				// "0000207304".
				int start = address.LastIndexOf("/")+1;

				oppKRS = address.Substring(start);
				oppNazwa = sponsorzy[oppKRS].ToString();
				oppKRS = "0000"+oppKRS;

				e.cancel = true;
				Close();
				DialogResult = DialogResult.OK;
			
				return;
			}

			if(e.uRL.ToString().Equals("http://opppracownia.vendor.example/"))
			{
				// second keeps only the most recently opened window, which is shown non-modally.
				second = new PomocFrm();
				second.Text = "Rekomendowane Organizacje Pożytku Publicznego";
				second.ShowHtmlPageNew("\\external_pages\\partner2010_4\\index.html");

				second.Show();
				e.cancel = true;
				return;
			}
			if(e.uRL.ToString().Equals("http://oppsiemacha.vendor.example/"))
			{
				second = new PomocFrm();
				second.Text = "Rekomendowane Organizacje Pożytku Publicznego";
				second.ShowHtmlPageNew("\\external_pages\\partner2010_3\\index.html");

				second.Show();
				e.cancel = true;
				return;
			}
			if(e.uRL.ToString().Equals("http://close.me.please.pl/"))
			{
				e.cancel = true;
				Close();
				DialogResult = DialogResult.Cancel;
				return;
			}

			// Any other address is allowed to load.
			e.cancel = false;
		}
	}
}
