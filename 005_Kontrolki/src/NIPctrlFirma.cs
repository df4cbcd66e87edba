using System;

namespace Kontrolki
{
	/// <summary>
	/// Numer NIP firmy: ta sama reguła co NIPctrl.
	/// </summary>
	public class NIPctrlFirma : NIPctrl
	{
	}
}
