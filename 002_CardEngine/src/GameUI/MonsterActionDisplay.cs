namespace GameUI
{
    using System.Collections.Generic;
    using CardEngine;
    using CardEngine.CardEffect;
    using EVROLIN;
    using UnityEngine;
    using UnityEngine.Localization.Components;

    /// <summary>
    /// One row of a monster's stats: an action it will play, or a passive skill, with its name and text.
    /// </summary>
    public class MonsterActionDisplay : MonoBehaviour
    {
        [SerializeField]
        private LocalizeStringEvent actionName;
        [SerializeField]
        private LocalizeStringEvent actionDescription;

        public void Setup(Monster monster, CardDescriptor action)
        {
            actionName.StringReference = action.CardName;
            actionDescription.StringReference = action.CardSummary;
            // The numbers of the action's text, as the monster would play it.
            var args = new Dictionary<string, string>();
            actionDescription.StringReference.Arguments = new object[] { args };
            new CardInstance(default, CardInstanceId.Generate(), action, CardInstanceType.PreviewCard).PrepareSmartStringArgs(actionDescription.StringReference, args, monster, null, GameManagers.TryGetManager<Battle.BattleManager>());
            actionDescription.StringReference.RefreshString();
        }

        public void Setup(Monster monster, CharacterTriggeredEffects passiveSkill)
        {
            actionName.StringReference = passiveSkill.effectName;
            actionDescription.StringReference = passiveSkill.effectDescription;
        }
    }
}
