/*
 * A small topmost, non-modal progress window. GetConnection and StartServer show it, update it,
 * and advance progressBarPostep from 10 to 100 as their steps pass, then dispose it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DBAccess
{
	public class connBox : System.Windows.Forms.Form
	{
        /// <summary>
        /// Public so callers can replace the caption, as StartServer does before showing it.
        /// </summary>
        public System.Windows.Forms.Label labelOpis;
        public System.Windows.Forms.ProgressBar progressBarPostep;
        private System.ComponentModel.Container components = null;
		
        public connBox()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			CenterToParent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.labelOpis = new System.Windows.Forms.Label();
            this.progressBarPostep = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // labelOpis
            // 
            this.labelOpis.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            this.labelOpis.Location = new System.Drawing.Point(4, 8);
            this.labelOpis.Name = "labelOpis";
            this.labelOpis.Size = new System.Drawing.Size(244, 16);
            this.labelOpis.TabIndex = 0;
            this.labelOpis.Text = "Łączenie z bazą danych...";
            this.labelOpis.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // progressBarPostep
            // 
            this.progressBarPostep.Location = new System.Drawing.Point(5, 28);
            this.progressBarPostep.Name = "progressBarPostep";
            this.progressBarPostep.Size = new System.Drawing.Size(240, 12);
            this.progressBarPostep.Step = 5;
            this.progressBarPostep.TabIndex = 1;
            this.progressBarPostep.Value = 33;
            // 
            // connBox
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(250, 50);
            this.ControlBox = false;
            this.Controls.Add(this.progressBarPostep);
            this.Controls.Add(this.labelOpis);
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "connBox";
            this.TopMost = true;
            this.ResumeLayout(false);

		}
		#endregion
	}
}
