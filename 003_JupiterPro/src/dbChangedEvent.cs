namespace JupiterPro
{
	/// <summary>
	/// Raised after a window has written to the database; tableName names the table changed.
	/// </summary>
	public delegate void dbChangedEvent(object sender, string tableName);
}
