using System.Collections.Generic;
using EVROLIN.Navigation;
using UnityEngine;
using UnityEngine.Events;

namespace EVROLIN
{
    /// <summary>
    /// Something the player's group can walk up to and interact with: the cells next to it are its
    /// anchors, and onStartInteraction is raised with the interacting object.
    /// </summary>
    public class InteractionComponent : MonoBehaviour
    {
        public UnityEvent<GameObject> onStartInteraction = new UnityEvent<GameObject>();

        private readonly List<NavigationNode> anchors = new List<NavigationNode>();

        public IReadOnlyList<NavigationNode> Anchors => anchors;

        public void GenerateAnchorsAroundGameObject()
        {
            anchors.Clear();
            if (TryGetComponent(out NavigationAnchorComponentBase anchor) && anchor.CurrentCell.IsValid())
            {
                for (int i = 0; i < anchor.CurrentCell.GetNeighboorsCount(); i++)
                {
                    NavigationNode neighbour = anchor.CurrentCell.GetNeighboor(i);
                    if (neighbour.IsValid())
                    {
                        anchors.Add(neighbour);
                    }
                }
            }
        }

        /// <summary>
        /// The heroes of the group standing on the anchors around the object.
        /// </summary>
        public IEnumerable<IInteractionUser> InteractionUsers
        {
            get
            {
                foreach (Hero hero in GameManagers.GetManager<CharactersManager>().Heroes)
                {
                    if (anchors.Contains(hero.NavigationAnchor.CurrentCell))
                    {
                        yield return hero;
                    }
                }
            }
        }
    }
}
