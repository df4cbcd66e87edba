/*
 * Places two text boxes with a fixed-width label between them across the control's whole width.
 * The layout is recomputed whenever the size, the label width or the first box's width changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Kontrolki
{
	/// <summary>
	/// Dwa pola obok siebie rozdzielone stałym tekstem (np. dom / lokal, kod pocztowy i poczta).
	/// Text1Width = -1 dzieli miejsce po równo; EditColor1 barwi tylko pierwsze pole.
	/// </summary>
	public class TwoEditsCtrl : UserControl
	{
		TextBox tb1, tb2;
		Label lbl;
		int staticTextWidth = 10, text1Width = -1;

		public TwoEditsCtrl()
		{
			tb1 = new TextBox();
			tb2 = new TextBox();
			lbl = new Label();
			lbl.TextAlign = ContentAlignment.MiddleCenter;
			Controls.AddRange(new Control[]{tb1, lbl, tb2});
			Height = tb1.Height;
			Rozmiesc();
		}

		public string Text1
		{
			get{return tb1.Text;}
			set{tb1.Text = value ?? "";}
		}

		public string Text2
		{
			get{return tb2.Text;}
			set{tb2.Text = value ?? "";}
		}

		public string StaticText
		{
			get{return lbl.Text;}
			set{lbl.Text = value;}
		}

		public int StaticTextWidth
		{
			get{return staticTextWidth;}
			set{staticTextWidth = value; Rozmiesc();}
		}

		public int Text1Width
		{
			get{return text1Width;}
			set{text1Width = value; Rozmiesc();}
		}

		public Color EditColor
		{
			// Reports the second box's colour, because EditColor1 may have given the first box a
			// different one.
			get{return tb2.BackColor;}
			set{tb1.BackColor = value; tb2.BackColor = value;}
		}

		public Color EditColor1
		{
			get{return tb1.BackColor;}
			set{tb1.BackColor = value;}
		}

		public bool ReadOnly
		{
			get{return tb1.ReadOnly;}
			set{tb1.ReadOnly = value; tb2.ReadOnly = value;}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Rozmiesc();
		}

		void Rozmiesc()
		{
			// Guards layout calls made before the constructor has created the boxes.
			if( tb1 == null ) return;
			// Example: Width 110, StaticTextWidth 10 and Text1Width -1 give w1 = 50, the label at
			// 50 to 60 and the second box 50 wide starting at 60.
			int w1 = text1Width < 0 ? (Width - staticTextWidth) / 2 : text1Width;
			tb1.SetBounds(0, 0, w1, Height);
			lbl.SetBounds(w1, 0, staticTextWidth, Height);
			// If Text1Width leaves no room, the second box gets zero width rather than a negative
			// one.
			tb2.SetBounds(w1 + staticTextWidth, 0, Math.Max(0, Width - w1 - staticTextWidth), Height);
		}
	}
}
