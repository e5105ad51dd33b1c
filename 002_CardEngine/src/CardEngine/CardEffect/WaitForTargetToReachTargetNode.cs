/*
 * Monster effect that waits for targets one at a time, in list order. For each target with a
 * character, it waits until that character's navigation anchor reports the target's cell. Targets
 * without a character are skipped, and cancelling the token ends the wait.
 */
using UnityEngine;
using EVROLIN.Navigation;
using Cysharp.Threading.Tasks;

namespace CardEngine.CardEffect {
    [System.Serializable]
    public class WaitForTargetToReachTargetNode : CardEffectBase, IMonsterEffect {

        protected override bool DetectUsage() => true;

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, System.Threading.CancellationToken cancellationToken = default) {
            foreach (var target in effectContext.targets.targets) {
                if (target.character != null) {
                    await UniTask.WaitWhile(() => target.character.NavigationAnchor.CurrentCell != target.cell, cancellationToken: cancellationToken);
                }
            }
        }
    }
}
