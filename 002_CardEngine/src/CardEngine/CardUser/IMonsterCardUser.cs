namespace CardEngine.CardUser
{
	/// <summary>
	/// Marks the user kinds a monster's action can name.
	/// </summary>
	public interface IMonsterCardUser
	{
	}
}
