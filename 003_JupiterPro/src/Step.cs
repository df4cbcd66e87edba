namespace JupiterPro
{
	/// <summary>
	/// One step of the e-declaration wizard: the status it belongs to, the two info texts and the
	/// captions of the three buttons.
	/// </summary>
	public class Step
	{
		public string StatusElfina;
		public string Info1;
		public string Info2;
		public string[] Labels;

		public Step()
		{
		}

		public Step(string statusElfina, string info1, string info2, string[] labels)
		{
			StatusElfina = statusElfina;
			Info1 = info1;
			Info2 = info2;
			Labels = labels;
		}
	}
}
