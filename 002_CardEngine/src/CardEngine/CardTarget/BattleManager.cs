/*
 * Defines a "no target" rule. It reports NoTarget, offers an empty candidate list with a minimum
 * of zero, adds no characters, refuses play on any character, marks every candidate as never valid
 * and passes every range check. Because the minimum is zero, the inherited
 * HasEnoughPotentialTargets still returns true.
 */
using System.Collections.Generic;
using Battle;
using EVROLIN;
using EVROLIN.Navigation;

namespace CardEngine.CardTarget
{
	[System.Serializable]
	public class BattleManager : CardTargetBase, IMonsterTarget
	{
		public bool CanPlayCardOnTarget(CardTargetContext targetContext, ICharacter target) => false;

		public override TargetCandidates GetPotentialTargets(CardTargetContext targetContext)
		{
			return new TargetCandidates()
			{
				minNumberOfTargetToPick = 0,
				targets = new List<Target>()
			};
		}

		public override TargetType GetTargetType() => TargetType.NoTarget;
		public bool IsCandidateNeverValid(CardTargetContext targetContext, ICharacter candidate)
		{
			return true;
		}

		public override void GetAllPotentialTargetCharacters(CardTargetContext targetContext, List<ICharacter> characters)
		{
		}
		
		public bool QuickRangeCheck(NavigationNode navigationNode, ICharacter target, IWeapon weapon)
		{
			return true;
		}
	}
}
