namespace Paka
{
	/// <summary>
	/// Settings the e-declarations created afterwards take.
	/// </summary>
	public class JupiterFeeder
	{
		/// <summary>
		/// true: e-declarations go to the production ("roboczy") gateway; false: the test gateway.
		/// </summary>
		public static bool trybDomyslny = false;
	}
}
