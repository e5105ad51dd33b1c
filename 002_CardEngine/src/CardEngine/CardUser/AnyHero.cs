/*
 * Card user rule that, once the base user conditions pass, accepts only characters whose original
 * character is a Hero.
 */
using Battle;
using CardEngine.CardCondition;
using EVROLIN;

namespace CardEngine.CardUser
{
	[System.Serializable]
	public class AnyHero : CardUserBase, IHeroCardUser, IMonsterCardUser
	{
		public override bool OnCanUseCard(EVROLIN.ICharacter character)
		{
			return character.OriginalCharacter is Hero;
		}
	}
}
