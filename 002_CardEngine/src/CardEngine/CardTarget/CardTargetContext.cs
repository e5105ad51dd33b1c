using Battle;
using CardEngine.CardEffect;
using EVROLIN;
using UnityEngine.Pool;

namespace CardEngine.CardTarget
{
	/// <summary>
	/// What target kinds and target conditions read while the targets of a card are looked for.
	/// Contexts are pooled: each one made by a Create method goes back with ReleaseContext.
	/// </summary>
	public class CardTargetContext : CardEffectContextBase
	{
		private static readonly ObjectPool<CardTargetContext> pool = new ObjectPool<CardTargetContext>(
			() => new CardTargetContext(), actionOnRelease: context => context.Reset());

		private CardTargetContext()
		{
		}

		public static CardTargetContext Create(CardLogic cardLogic, ICharacter cardUser, BattleManagerBase battleManager)
		{
			CardTargetContext context = pool.Get();
			context.Setup(cardUser, cardLogic, battleManager);
			return context;
		}

		public static CardTargetContext CreateFromCardEffectContext(CardEffectContext effectContext)
		{
			CardTargetContext context = pool.Get();
			context.CopyFrom(effectContext);
			return context;
		}

		public static void ReleaseContext(CardTargetContext context)
		{
			pool.Release(context);
		}
	}
}
