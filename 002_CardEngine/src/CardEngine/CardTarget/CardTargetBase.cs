/*
 * Defines the targeting model for cards. CardTargetBase is the abstract rule that lists candidate
 * targets and reports a target type. TargetingStep wraps one rule together with its prompt and
 * arrow flags. By default a rule exposes a single step whose rule is the rule itself; subclasses
 * can expose several steps by overriding TargetingStepCount and GetTargetingStep.
 * HasEnoughPotentialTargets checks the rule's own candidates when there is one step, and checks
 * each step's rule when there are several.
 */
using System;
using System.Collections.Generic;
using EVROLIN;
using Battle;
using EVROLIN.Navigation;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;
using Dino.LocalizationKeyGenerator;
using Helpers;

namespace CardEngine.CardTarget
{
	// A step in a targeting process
	[System.Serializable]
	public class TargetingStep
	{
		/// <summary>
		/// The key template combines the root asset name with the step's index in its list, so
		/// every step gets its own prompt key.
		/// </summary>
		[LocalizedStringOptional]
		[AutoKey("{rootName}_TargetingStep{listIndex}_Prompt")]
		public LocalizedString prompt;
		public bool canAutoValidate = false;
		public bool startTargetArrowFromPreviousStepTarget = false;
		/// <summary>
		/// SerializeReference lets this field store any concrete CardTargetBase subclass
		/// polymorphically.
		/// </summary>
		[SerializeReference]
		public CardTargetBase cardTarget;
		
		/// <summary>
		/// Returns every type derived from CardTargetBase, as listed by Class.GetDerivedClass.
		/// </summary>
		private static IEnumerable<Type> GetCardTargetClasses() => Class.GetDerivedClass<CardTargetBase>();
	}
	
	[Serializable]
	public abstract class CardTargetBase
	{
		public abstract TargetCandidates GetPotentialTargets(CardTargetContext targetContext);
		public abstract void GetAllPotentialTargetCharacters(CardTargetContext targetContext, List<ICharacter> characters);
		public abstract TargetType GetTargetType();
		public virtual bool HasEnoughPotentialTargets(CardTargetContext targetContext)
		{
			if (TargetingStepCount == 1)
			{
				TargetCandidates targets = GetPotentialTargets(targetContext);
				// A null result fails. A minimum of zero passes even with no candidates. Otherwise
				// the count must reach the minimum: with a minimum of 2 and one candidate the
				// result is false.
				return targets != null && (targets.minNumberOfTargetToPick == 0 || targets.Count >= targets.minNumberOfTargetToPick);
			}
			
			// If we have multiple steps, we check if each step has enough potential targets
			for (int i = 0; i < TargetingStepCount; i++)
			{
				// Each step's rule must pass on its own; the loop stops at the first step that
				// fails.
				if (!GetTargetingStep(i).cardTarget.HasEnoughPotentialTargets(targetContext))
				{
					return false;
				}
			}
			return true;
		}
		
		public virtual bool IsContactTarget() => false;
		public virtual bool IsAllBoardTarget() => false;
		public virtual void PrepareSmartStringArgs(Dictionary<string, string> args, CardTargetContext context) { }
		// If TargetType is multi target, then show the prompt before the target selection popup.
		public virtual LocalizedString GetMultiTargetSelectionPrompt() => null;

		public virtual int TargetingStepCount => 1;
		
		/// <summary>
		/// Only index 0 is valid. Each call builds a new TargetingStep with no prompt and both
		/// flags false, so changes made to the returned object are not kept.
		/// </summary>
		public virtual TargetingStep GetTargetingStep(int stepIndex)
		{
			if (stepIndex != 0)
				throw new ArgumentOutOfRangeException(nameof(stepIndex));
			
			return new TargetingStep()
			{
				cardTarget = this
			};
		}
	}
}
