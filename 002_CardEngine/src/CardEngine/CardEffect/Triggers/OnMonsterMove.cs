/*
 * Pooled payload for a monster moving along a path of navigation nodes, plus the node it is
 * currently on.
 */
using System.Collections.Generic;
using EVROLIN;
using EVROLIN.Navigation;
using UnityEngine;

namespace CardEngine.CardEffect.Triggers
{
    public class OnMonsterMove : CardEffectTriggerBase
    {
        public ICharacter Monster { get; private set; }
        public List<NavigationNode> Path { get; private set; }
        /// <summary>
        /// Unlike the other properties, this one has a public setter, so it can change after Init
        /// while the payload is in use.
        /// </summary>
        public NavigationNode CurrentNode { get; set; }

        public OnMonsterMove Init(
            ICharacter monster,
            List<NavigationNode> path)
        {
            Monster = monster;
            // Stores the caller's list reference, so later changes to that list show through Path.
            Path = path;
            return this;
        }
        public override void ResetCore()
        {
            base.ResetCore();
            Monster = null;
            if (Path is not null)
            {
                Path = null;
            }

            CurrentNode = default;
        }
    }
}
