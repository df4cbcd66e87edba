using System;

namespace Kontrolki
{
	/// <summary>
	/// Płeć osoby: sex to 'k' (kobieta), 'm' (mężczyzna) albo ' ' (nie określono).
	/// </summary>
	public class PlecCtrl : ComboCtrl
	{
		public PlecCtrl()
		{
			cb.Items.Add("");
			cb.Items.Add("kobieta");
			cb.Items.Add("mężczyzna");
		}

		public char sex
		{
			get{return cb.SelectedIndex == 1 ? 'k' : cb.SelectedIndex == 2 ? 'm' : ' ';}
			set{cb.SelectedIndex = value == 'k' ? 1 : value == 'm' ? 2 : 0;}
		}
	}
}
