using System.Collections.Generic;
using EVROLIN;
using EVROLIN.Navigation;
using UnityEngine.Localization;

namespace CardEngine.CardEffect
{
    /// <summary>
    /// Given to effects that run for a preview or a card text: they write the numbers of the text
    /// as smart-string arguments, and record the cells they would touch; a preview battle records
    /// the life each character would lose or gain, and who would die. Nothing is drawn here.
    /// The tooltip flag, the effect context of the text and the localized string are not read yet.
    /// </summary>
    public class PreviewContext
    {
        private readonly Dictionary<string, string> args;
        private readonly List<NavigationNode> rangeCells = new List<NavigationNode>();
        private readonly List<KeyValuePair<NavigationNode, int>> electrocutions = new List<KeyValuePair<NavigationNode, int>>();
        private readonly List<KeyValuePair<NavigationNode, int>> fires = new List<KeyValuePair<NavigationNode, int>>();
        private readonly List<NavigationNode> pathCells = new List<NavigationNode>();
        private readonly List<NavigationNode> pushDestinations = new List<NavigationNode>();
        private readonly Dictionary<ICharacter, int> damages = new Dictionary<ICharacter, int>();
        private readonly Dictionary<ICharacter, int> heals = new Dictionary<ICharacter, int>();
        private readonly List<ICharacter> deaths = new List<ICharacter>();

        public PreviewContext(bool previewStatus, bool previewTooltipStatus, CardEffectContext smartStringEffectContext,
            Dictionary<string, string> args, LocalizedString localizedString = null)
        {
            PreviewEffect = previewStatus;
            this.args = args;
        }

        /// <summary>
        /// Whether the effects are previewed on the board, not only described.
        /// </summary>
        public bool PreviewEffect { get; }

        public bool PrepareSmartStringArgs => args != null;

        public IReadOnlyList<NavigationNode> RangeCells => rangeCells;

        public IReadOnlyList<KeyValuePair<NavigationNode, int>> Electrocutions => electrocutions;

        public IReadOnlyList<KeyValuePair<NavigationNode, int>> Fires => fires;

        public IReadOnlyList<NavigationNode> PathCells => pathCells;

        public IReadOnlyList<NavigationNode> PushDestinations => pushDestinations;
        /// <summary>
        /// The life each character would lose.
        /// </summary>
        public IReadOnlyDictionary<ICharacter, int> Damages => damages;

        public IReadOnlyDictionary<ICharacter, int> Heals => heals;

        public IReadOnlyList<ICharacter> Deaths => deaths;

        /// <summary>
        /// Records a character whose life would go from lifeBefore to lifeAfter.
        /// </summary>
        public void AddLifeChange(ICharacter character, int lifeBefore, int lifeAfter)
        {
            if (lifeAfter < lifeBefore)
            {
                damages[character] = lifeBefore - lifeAfter;
                if (lifeAfter <= 0)
                {
                    deaths.Add(character);
                }
            }
            else if (lifeAfter > lifeBefore)
            {
                heals[character] = lifeAfter - lifeBefore;
            }
        }

        public void SetSmartStringArg<T>(string argName, T value)
        {
            if (args != null)
            {
                args[argName] = value.ToString();
            }
        }

        /// <summary>
        /// Makes the argument exist, empty, before an effect may set it.
        /// </summary>
        public void CreateEmptySmartStringArg(string argName)
        {
            SetSmartStringArg(argName, "");
        }

        public void AddRangePreview(NavigationNode cell)
        {
            rangeCells.Add(cell);
        }

        public void AddPathPreview(List<NavigationNode> path)
        {
            if (path != null)
            {
                pathCells.AddRange(path);
            }
        }

        /// <summary>
        /// A push from pushOrigin toward pushDestination (world positions), ending on the cell
        /// pushDestinationOnNavigationGrid.
        /// </summary>
        public void AddPushPreview(UnityEngine.Vector3 pushOrigin, UnityEngine.Vector3 pushDestination, NavigationNode pushDestinationOnNavigationGrid)
        {
            pushDestinations.Add(pushDestinationOnNavigationGrid);
        }

        public void AddRangePreview(List<NavigationNode> cells)
        {
            rangeCells.AddRange(cells);
        }

        public void AddElectrocutionPreview(NavigationNode cell, int damage)
        {
            electrocutions.Add(new KeyValuePair<NavigationNode, int>(cell, damage));
        }

        public void AddFirePreview(NavigationNode cell, int damage)
        {
            fires.Add(new KeyValuePair<NavigationNode, int>(cell, damage));
        }
    }
}
