/*
 * Card user rule that accepts any character once the base user conditions pass.
 */
using Battle;
using CardEngine.CardCondition;

namespace CardEngine.CardUser
{
	[System.Serializable]
	public class BattleManager : CardUserBase, IHeroCardUser
	{
		public override bool OnCanUseCard(EVROLIN.ICharacter character) => true;
	}	
}
