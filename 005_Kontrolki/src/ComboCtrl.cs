using System;
using System.Drawing;
using System.Windows.Forms;

namespace Kontrolki
{
	/// <summary>
	/// Lista wyboru. Pozycje dodaje się wprost do cb; Value to tekst wybranej pozycji ("" gdy
	/// nic nie wybrano), a ustawienie Value wybiera pozycję o tym tekście.
	/// </summary>
	public class ComboCtrl : UserControl
	{
		public ComboBox cb;

		public ComboCtrl()
		{
			cb = new ComboBox();
			cb.DropDownStyle = ComboBoxStyle.DropDownList;
			cb.Dock = DockStyle.Fill;
			Controls.Add(cb);
			Height = cb.Height;
		}

		public string Value
		{
			get{return cb.SelectedIndex < 0 ? "" : cb.Items[cb.SelectedIndex].ToString();}
			set{cb.SelectedIndex = value == null ? -1 : cb.Items.IndexOf(value);}
		}

		public Color EditColor
		{
			get{return cb.BackColor;}
			set{cb.BackColor = value;}
		}

		public bool ReadOnly
		{
			get{return !cb.Enabled;}
			set{cb.Enabled = !value;}
		}
	}
}
