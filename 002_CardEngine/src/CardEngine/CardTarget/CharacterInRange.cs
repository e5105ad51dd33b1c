using System;
using System.Collections.Generic;
using EVROLIN;
using EVROLIN.Navigation;
using UnityEngine;

namespace CardEngine.CardTarget
{
	/// <summary>
	/// One living, targetable character of the battle that matches the filter and stands at most
	/// range cells (Manhattan distance) from the card user.
	/// </summary>
	[Serializable]
	public class CharacterInRange : CardTargetBase, IMonsterTarget
	{
		[SerializeField] private CharacterFilter characterFilter = CharacterFilter.Monster;
		[SerializeField] private int range = 1;

		public override TargetType GetTargetType() => TargetType.Character;

		public override void PrepareSmartStringArgs(Dictionary<string, string> args, CardTargetContext context)
		{
			args["range"] = range.ToString();
		}

		public override TargetCandidates GetPotentialTargets(CardTargetContext targetContext)
		{
			TargetCandidates candidates = new TargetCandidates()
			{
				minNumberOfTargetToPick = 1,
				targets = new List<Target>()
			};
			List<ICharacter> characters = new List<ICharacter>();
			GetAllPotentialTargetCharacters(targetContext, characters);
			foreach (ICharacter character in characters)
			{
				if (CanPlayCardOnTarget(targetContext, character))
				{
					candidates.targets.Add(new Target(character));
				}
			}
			return candidates;
		}

		/// <summary>
		/// The characters of the battle the card could target from somewhere, wherever they stand.
		/// </summary>
		public override void GetAllPotentialTargetCharacters(CardTargetContext targetContext, List<ICharacter> characters)
		{
			foreach (ICharacter character in targetContext.BattleManager.BattleHeroes)
			{
				if (!IsCandidateNeverValid(targetContext, character))
				{
					characters.Add(character);
				}
			}
			foreach (ICharacter character in targetContext.BattleManager.BattleMonsters)
			{
				if (!IsCandidateNeverValid(targetContext, character))
				{
					characters.Add(character);
				}
			}
		}

		public bool CanPlayCardOnTarget(CardTargetContext targetContext, ICharacter target)
		{
			return !IsCandidateNeverValid(targetContext, target) &&
			       QuickRangeCheck(targetContext.CardUser.NavigationAnchor.CurrentCell, target, targetContext.Weapon);
		}

		public bool IsCandidateNeverValid(CardTargetContext targetContext, ICharacter candidate)
		{
			return !candidate.MatchFilter(characterFilter) || candidate.LifeComponent.IsDead() || !candidate.IsTargetable();
		}

		/// <summary>
		/// Whether a card user standing on navigationNode would reach the target.
		/// </summary>
		public bool QuickRangeCheck(NavigationNode navigationNode, ICharacter target, IWeapon weapon)
		{
			NavigationAnchorComponentBase targetAnchor = target.NavigationAnchor;
			return targetAnchor.NavigationGridComponent.ComputeManhatanDistance(navigationNode, targetAnchor.CurrentCell, DistanceUnit.Cells) <= range;
		}
	}
}
