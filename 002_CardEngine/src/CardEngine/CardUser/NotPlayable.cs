/*
 * Card user rule that rejects every character, so CanUseCard is always false for cards that use
 * it.
 */
using Battle;
using CardEngine.CardCondition;

namespace CardEngine.CardUser
{
	[System.Serializable]
	public class NotPlayable : CardUserBase, IHeroCardUser
	{
		public override bool OnCanUseCard(EVROLIN.ICharacter character) => false;
	}
}
