using System;

namespace Kontrolki
{
	/// <summary>
	/// Pole tekstowe z ograniczeniem długości (MaxLen, domyślnie 32767).
	/// </summary>
	public class EditLabelCtrl : EditCtrl
	{
		public int MaxLen
		{
			get{return tb.MaxLength;}
			set{tb.MaxLength = value;}
		}
	}
}
