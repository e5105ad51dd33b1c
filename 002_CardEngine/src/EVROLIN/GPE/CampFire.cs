using EVROLIN.Progression;
using EVROLIN.Save;
using EVROLIN.WorldMap;
using UnityEngine;

namespace EVROLIN.GPE
{
    /// <summary>
    /// A fire on the island where the group rests. A lit fire has hours left; spending them all
    /// puts it out, and the run's save keeps it out until it is relit with firewood.
    /// </summary>
    public class CampFire : MonoBehaviour
    {
        [SerializeField] private CampFireType campFireType;
        [SerializeField] private int hours = 8;
        [SerializeField] private int hoursLeft = 8;

        public CampFireType CampFireType => campFireType;

        public int HoursLeft => hoursLeft;

        private TypedCoordinates<TileCoordinates> Coordinates => GameManagers.WorldMap.GetComponent<WorldMapComponent>().ConvertToTileCoordinates(transform.position);

        private void Start()
        {
            if (RunSaveData.ActiveSave != null && RunSaveData.ActiveSave.usedCampFires.Contains(Coordinates))
            {
                hoursLeft = 0;
            }
            if (TryGetComponent(out InteractionComponent interaction))
            {
                interaction.GenerateAnchorsAroundGameObject();
            }
        }

        public bool IsLight() => hoursLeft > 0;

        public void Relight()
        {
            hoursLeft = hours;
            RunSaveData.ActiveSave.usedCampFires.Remove(Coordinates);
        }

        /// <summary>
        /// Rests the night: the hours left are spent and the fire goes out.
        /// </summary>
        public bool Use() => TryUseHours(hoursLeft);

        public bool TryUseHours(int hoursToUse)
        {
            if (!IsLight() || hoursToUse > hoursLeft)
            {
                return false;
            }
            hoursLeft -= hoursToUse;
            if (hoursLeft == 0 && !RunSaveData.ActiveSave.usedCampFires.Contains(Coordinates))
            {
                RunSaveData.ActiveSave.usedCampFires.Add(Coordinates);
            }
            return true;
        }

        /// <summary>
        /// A hero waiting at the fire joins the group, unless the group is full.
        /// </summary>
        public bool RecruitHero(Hero hero)
        {
            var progressionManager = GameManagers.GetManager<ProgressionManager>();
            if (progressionManager.IsGroupFull())
            {
                return false;
            }
            progressionManager.RecruitHero(hero);
            if (!RunSaveData.ActiveSave.recruitedCampFires.Contains(Coordinates))
            {
                RunSaveData.ActiveSave.recruitedCampFires.Add(Coordinates);
            }
            return true;
        }

        /// <summary>
        /// The hero leaves the group and waits at the fire again.
        /// </summary>
        public bool DismissHero(Hero hero)
        {
            GameManagers.GetManager<ProgressionManager>().DismissHero(hero, Hero.HeroType.CastAway);
            return true;
        }

        public void Leave()
        {
            Debug.Log($"The group leaves {name} ({hoursLeft} hours left)");
        }
    }
}
