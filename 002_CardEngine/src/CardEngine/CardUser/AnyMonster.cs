/*
 * Card user rule that, once the base user conditions pass, accepts only characters whose original
 * character is a Monster.
 */
using Battle;
using CardEngine.CardCondition;
using EVROLIN;
using UnityEngine.Localization;

namespace CardEngine.CardUser
{
	[System.Serializable]
	public class AnyMonster : CardUserBase, IMonsterCardUser
	{
		public override bool OnCanUseCard(EVROLIN.ICharacter character)
		{
			return character.OriginalCharacter is Monster;
		}
	}
}
