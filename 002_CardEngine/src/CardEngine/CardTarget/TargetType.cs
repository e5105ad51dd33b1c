namespace CardEngine.CardTarget
{
	/// <summary>
	/// What a card is played on.
	/// </summary>
	public enum TargetType
	{
		NoTarget,
		Character,
		Cell
	}
}
