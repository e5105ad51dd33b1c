namespace CardEngine.CardUser
{
	/// <summary>
	/// Marks the user kinds a hero's card can name.
	/// </summary>
	public interface IHeroCardUser
	{
	}
}
