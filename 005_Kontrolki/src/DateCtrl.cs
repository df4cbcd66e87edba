using System;
using System.Globalization;

namespace Kontrolki
{
	/// <summary>
	/// Data w postaci d-M-yyyy. Day, Month i Year czytają i zmieniają swoją część wpisu; Date
	/// oddaje datę tylko wtedy, gdy wpis jest prawdziwą datą kalendarzową, w przeciwnym razie "".
	/// </summary>
	public class DateCtrl : EditCtrl
	{
		const string format = "d-M-yyyy";

		public string Date
		{
			get
			{
				DateTime d;
				if( DateTime.TryParseExact(Value.Trim(), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) )
					return d.ToString(format, CultureInfo.InvariantCulture);
				return "";
			}
			set{Value = value;}
		}

		public int Day
		{
			get{return Czesci()[0];}
			set{Ustaw(0, value);}
		}

		public int Month
		{
			get{return Czesci()[1];}
			set{Ustaw(1, value);}
		}

		public int Year
		{
			get{return Czesci()[2];}
			set{Ustaw(2, value);}
		}

		int[] Czesci()
		{
			string[] p = Value.Split('-');
			int[] c = new int[3];
			for( int i = 0; i < 3 && i < p.Length; i++ )
				int.TryParse(p[i].Trim(), out c[i]);
			return c;
		}

		void Ustaw(int i, int v)
		{
			int[] c = Czesci();
			c[i] = v;
			Value = c[0] + "-" + c[1] + "-" + c[2];
		}
	}
}
