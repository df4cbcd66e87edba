using System;
using System.Drawing;
using System.Windows.Forms;

namespace Kontrolki
{
	/// <summary>
	/// Wspólna podstawa kontrolek z jednym polem edycji: EditColor to tło pola (getter oddaje to,
	/// co ustawiono), ReadOnly blokuje pole, Value to jego tekst (nigdy null).
	/// </summary>
	public abstract class EditCtrl : UserControl
	{
		protected TextBox tb;

		protected EditCtrl()
		{
			tb = new TextBox();
			tb.Dock = DockStyle.Fill;
			Controls.Add(tb);
			Height = tb.Height;
		}

		public virtual string Value
		{
			get{return tb.Text;}
			set{tb.Text = value ?? "";}
		}

		public Color EditColor
		{
			get{return tb.BackColor;}
			set{tb.BackColor = value;}
		}

		public bool ReadOnly
		{
			get{return tb.ReadOnly;}
			set{tb.ReadOnly = value;}
		}
	}
}
