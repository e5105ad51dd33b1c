using EVROLIN;
using EVROLIN.Navigation;

namespace CardEngine.CardTarget
{
	/// <summary>
	/// A target kind a monster's action may use: the monster asks it which heroes it may aim at,
	/// from where it could reach them, and whether it can play on them now.
	/// </summary>
	public interface IMonsterTarget
	{
		bool CanPlayCardOnTarget(CardTargetContext targetContext, ICharacter target);

		bool IsCandidateNeverValid(CardTargetContext targetContext, ICharacter candidate);

		bool QuickRangeCheck(NavigationNode navigationNode, ICharacter target, IWeapon weapon);
	}
}
