/*
 * Holds an ordered list of effects that run when a card is actively discarded, and drives them in
 * two ways. PrepareSmartStringArgs builds a context against the preview battle, with each hero's
 * MentalRepresentation as a target, and runs the effects immediately so they write values into the
 * argument dictionary of a localized text. ApplyEffects builds a context against the real battle,
 * with the heroes themselves as targets, and awaits each effect in turn. Both paths release the
 * context they created once the effects are done, and CollectHelpData gathers help entries from
 * the same list.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using CardEngine.CardEffect;
using Dino.LocalizationKeyGenerator;
using Helpers;
using EVROLIN;
using EVROLIN.GameUI;
using System.Threading;
using Battle;
using UnityEngine;
using UnityEngine.Localization;

namespace CardEngine
{
    [CreateAssetMenu(fileName = "Active Discard", menuName = "QuaneNo/Active Discard Descriptor")]
    public class ActiveDiscardDescriptor : ScriptableObject
    { 
        /// <summary>
        /// Serialized by reference so the list can hold different CardEffectBase subclasses. List
        /// order is the order in which every method below runs the effects. An empty list leaves
        /// args untouched, and ApplyEffects then only creates and releases a context.
        /// </summary>
        [SerializeReference] private List<CardEffectBase> activeDiscardEffects = new List<CardEffectBase>();
        [AutoKey("ActiveDiscard_{rootName}", true)]
        public LocalizedString summary;
        
        private static IEnumerable<Type> GetCardEffectClasses()
        {
            return Helpers.Class.GetDerivedClass<IActiveDiscardEffect>();
        }
        
        public void PrepareSmartStringArgs(LocalizedString localizedString, Dictionary<string, string> args, CardsManager cardsManager)
        {
            // Null when the battle manager has no preview object; then no sync happens and the
            // context is created with a null battle manager.
            var battlePreview = GameManagers.GetManager<BattleManager>().BattlePreview
                ? GameManagers.GetManager<BattleManager>().BattlePreview.GetComponent<BattleManagerBase>()
                : null;
            // The preview battle is reset before the effects run, so earlier simulated moves and
            // preview cards do not leak into this text.
            if (battlePreview != null)
            {
                cardsManager.BattleManager.BattlePreview.Sync( CardLogic.PreviewConfig);
            }
            
            var heroes = new TargetList();
            foreach (var hero in cardsManager.CharactersManager.Heroes)
            {
                heroes.targets.Add(new Target(hero.MentalRepresentation));
            }
            var effectContext = CardEffectContext.CreateActiveDiscardContext(battlePreview, heroes, true);
            // A null card logic indicates application of preview effects
            var previewContext = new PreviewContext(true, false, null, args, localizedString);

            // The effects in this overload run synchronously, so the context can be released as
            // soon as it returns.
            PrepareSmartStringArgs(effectContext, previewContext);
            CardEffectContext.ReleaseContext(effectContext);
        }

        public void PrepareSmartStringArgs(CardEffectContext effectContext, PreviewContext previewContext)
        {
            foreach (var effect in activeDiscardEffects)
            {
                effect.ApplyEffectImmediate(effectContext, previewContext);
            }
        }

        public async UniTask ApplyEffects(CardLogic cardLogic, BattleManagerBase battleManager, CardsManager cardsManager, CancellationToken cancellationToken)
        {
            var heroes = new TargetList();
            foreach (var hero in cardsManager.CharactersManager.Heroes)
            {
                heroes.targets.Add(new Target(hero));
            }
            var effectContext = CardEffectContext.CreateActiveDiscardContext(battleManager, cardLogic, heroes, false);
            try
            {
                foreach (var effect in activeDiscardEffects)
                {
                    // Effects are awaited one after another, so each sees the state left by the
                    // previous one; the same token goes to every effect.
                    await effect.ApplyEffect(effectContext, cancellationToken, null);
                }
            }
            finally
            {
                // Also reached when an effect throws or the token cancels.
                CardEffectContext.ReleaseContext(effectContext);
            }
        }

        public void CollectHelpData(HelpDataCollection helpDatas)
        {
            // Each effect adds its own entries to helpDatas, in list order.
            foreach (var effect in activeDiscardEffects)
            {
                effect.CollectHelpData(helpDatas);
            }
        }
    }
}
