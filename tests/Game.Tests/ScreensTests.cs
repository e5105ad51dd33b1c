/*
 * Checks popups and panels as a player sees them. Each screen is built from its Views/UI prefab,
 * usually through Popup.CreateAndOpen with a parameters object, over heroes and monsters placed on
 * the shared battle grid. Tests read the screen's non-empty TextMeshPro labels, buttons, canvas
 * group alphas or health bars. Clicks are simulated by invoking a button's onClick, and a frame is
 * run wherever a refresh or a destroy has to take effect. Several tests then change the game
 * underneath a screen: damage, a death, a new attribute modifier. They check whether the screen
 * follows.
 */
using System.Collections.Generic;
using System.Linq;
using CardEngine;
using EVROLIN;
using EVROLIN.GameUI;
using EVROLIN.Progression;
using GameUI;
using GameplayAttributes;
using GameplayAttributes.Modifiers;
using TMPro;
using UltimateHealthbarKit;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The screens as the start opens them: popups made from their views under Views/UI, over the
    /// Knight (20 life, 2 armor, a sword) and the Mage (14 life, a wand) of the battle.
    /// </summary>
    public class ScreensTests : BattleGridTests
    {
        /// <summary>
        /// Reads every active TextMeshPro label under the screen in hierarchy order and drops empty
        /// strings. Index 0 in the assertions is therefore the first label that actually shows
        /// text.
        /// </summary>
        private static List<string> Texts(Component screen)
        {
            return screen.GetComponentsInChildren<TextMeshProUGUI>().Select(text => text.text).Where(text => text != "").ToList();
        }

        [Fact]
        public void HeroDetailsOpenedThroughCreateAndOpenShowTheHeroAndItsWeaponsHelp()
        {
            var knight = Place<Hero>("Knight", 0, 1);
            var panel = Object.Instantiate(Resources.Load<CharacterInformation>("Views/UI/CharacterInformation"));
            panel.DisplayCharacterInformation(knight);
            // Stays null until the popup calls its onCloseOrCancel listener with a value.
            bool? canceled = null;

            var popup = Popup.CreateAndOpen(Resources.Load<HeroDetailsPopup>("Views/UI/HeroDetailsPopup"), new HeroDetailsPopup.PopupParameters { characterInformation = panel });
            popup.onCloseOrCancel.AddListener(value => canceled = value);

            List<string> texts = Texts(popup);
            Assert.Equal("Knight", texts[0]);
            Assert.Contains("Knight holds the front line with sword and armor.", texts);
            Assert.Contains("20/20", texts);
            Assert.Contains("Weapon damage: the damage of the weapon the hero uses.", texts);
            // No recruit or dismiss action was given: both buttons are hidden.
            Assert.Empty(popup.GetComponentsInChildren<Button>());

            // The open popup shows 17/20 with no frame run in between: 5 weapon damage minus the
            // Knight's 2 armor is 3.
            knight.LifeComponent.ApplyDamage(new DamageContext(5, null, null, DamageType.Weapon));
            Assert.Contains("17/20", Texts(popup));

            // Close reports false to the listener, and the popup is gone after one frame. Unity's
            // overloaded == treats a destroyed object as null, which Assert.Null would not do.
            popup.Close();
            FrameLoop.RunFrame();
            Assert.False(canceled);
            Assert.True(popup == null);
        }

        [Fact]
        public void TheCharacterPanelListsAMonstersNextActionAndDropsItForTheNextCharacter()
        {
            var goblin = Place<Monster>("Goblin", 5, 1);
            var knight = Place<Hero>("Knight", 0, 1);
            var panel = Object.Instantiate(Resources.Load<CharacterInformation>("Views/UI/CharacterInformation"));
            int recruits = 0;

            // The goblin's next action is listed with its damage filled in as 3. Because a recruit
            // callback is given, the panel has exactly one button.
            panel.DisplayCharacterInformation(goblin, showStatsPanel: true, onRecruit: () => recruits++);
            Assert.Contains("Goblin Bite", Texts(panel));
            Assert.Contains("Deal <color=red>3</color> damage to a hero within 1 cell.", Texts(panel));
            // Threat is shown for heroes only.
            Assert.False(panel.transform.Find("ArmorAndAggro/Aggro").gameObject.activeSelf);
            // Invoking that button runs the recruit callback once.
            panel.GetComponentsInChildren<Button>().Single().onClick.Invoke();
            Assert.Equal(1, recruits);

            // Showing the Knight without a callback drops the goblin's action after a frame,
            // removes the button and shows the aggro element again.
            panel.DisplayCharacterInformation(knight, showStatsPanel: true);
            FrameLoop.RunFrame();
            Assert.DoesNotContain("Goblin Bite", Texts(panel));
            Assert.Empty(panel.GetComponentsInChildren<Button>());
            Assert.True(panel.transform.Find("ArmorAndAggro/Aggro").gameObject.activeSelf);
        }

        [Fact]
        public void AHealthBarFollowsDamageInTheHeroesTurnAndGoesAwayOnDeath()
        {
            var knight = Place<Hero>("Knight", 0, 1);
            knight.DeckID = DeckID.Generate();
            var goblin = Place<Monster>("Goblin", 5, 1);
            StartBattle(new[] { knight }, goblin);
            FrameLoop.RunFrame();

            Healthbar bar = goblin.GetComponentInChildren<Healthbar>();
            // The goblin's bar starts full at 8 of 8.
            Assert.Equal((8, 8), (bar.Health, bar.MaxHealth));

            goblin.LifeComponent.ApplyDamage(new DamageContext(5, null, null, DamageType.Weapon));
            FrameLoop.RunFrame();
            // 8 minus 5 leaves 3 after one frame.
            Assert.Equal(3, goblin.GetComponentInChildren<Healthbar>().Health);

            goblin.LifeComponent.ApplyDamage(new DamageContext(5, null, null, DamageType.Weapon));
            FrameLoop.RunFrame();
            // The second 5 is more than the remaining 3. After a frame the dead goblin has no
            // health bar, while the Knight keeps his.
            Assert.Null(goblin.GetComponentInChildren<Healthbar>());
            Assert.NotNull(knight.GetComponentInChildren<Healthbar>());
        }

        [Fact]
        public void TheDeckTransferGreysOutTheCardsTheOtherHeroCannotPlayAndKeepDeclinesTheTransfer()
        {
            var decksManager = GameManagers.GetManager<DecksManager>();
            var knight = Place<Hero>("Knight", 0, 1);
            var mage = Place<Hero>("Mage", 0, 2);
            mage.DeckID = DeckID.Generate();
            // The order Spark, Mend, Spark, Strike is the order of the expected greyed-out flags
            // below.
            foreach (string card in new[] { "Spark", "Mend", "Spark", "Strike" })
            {
                decksManager.AddCardToDeck(mage.DeckID, Resources.Load<CardDescriptor>("Cards/" + card), CardInstanceType.PermanentCard);
            }
            var answers = new List<bool>();

            var popup = Popup.CreateAndOpen(Resources.Load<DeckTransfertPopup>("Views/UI/DeckTransfertPopup"), new DeckTransfertPopup.Parameters { sourceHero = mage, destHero = knight, acceptAction = answers.Add });
            FrameLoop.RunFrame();

            // The Knight has a sword and no wand: the Sparks are greyed out, Mend and Strike are not.
            Assert.Equal(new[] { true, false, true, false }, popup.GetComponentsInChildren<CanvasGroup>().Select(row => row.alpha < 1f));
            Assert.Contains("Give the deck of Mage to Knight?", Texts(popup));
            Assert.Contains("Transfer to Knight", Texts(popup));

            // Keep answers false to the accept action. A second popup is opened for Transfer,
            // which answers true, so the list reads false then true.
            popup.transform.Find("Keep").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(new[] { false }, answers);

            var again = Popup.CreateAndOpen(Resources.Load<DeckTransfertPopup>("Views/UI/DeckTransfertPopup"), new DeckTransfertPopup.Parameters { sourceHero = mage, destHero = knight, acceptAction = answers.Add });
            again.transform.Find("Transfer").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(new[] { false, true }, answers);
        }

        [Fact]
        public void OutsideBattleTheWeaponDetailsOfferEachHeroWithAFreeHandToEquipTheWeapon()
        {
            new GameObject("Previews").AddComponent<PrefabPreviewManager>();
            var charactersManager = GameManagers.GetManager<CharactersManager>();
            var knight = Place<Hero>("Knight", 0, 1);
            var mage = Place<Hero>("Mage", 0, 2);
            // Registered Knight first, then Mage, the same order as the equip buttons checked
            // below.
            charactersManager.RegisterCharacter(knight);
            charactersManager.RegisterCharacter(mage);
            // The popup shows the Mage's own right-hand wand.
            var wand = (HeroWeapon)mage.RightHandWeapon;
            var display = new GameObject("Wand display").AddComponent<WeaponDisplay>();
            display.HeroWeapon = wand;

            var popup = Popup.CreateAndOpen(Resources.Load<WeaponDetailsPopup>("Views/UI/WeaponDetailsPopup"), new WeaponDetailsPopupParameters { weaponDisplay = display, showEquipButton = true });

            // Only the first three labels are compared: the weapon's name, its description and its
            // help topic.
            Assert.Equal(new[] { "Magic wand", "Deals 3 magic damage.", "Magic damage: the magic of the weapon the hero uses." }, Texts(popup).Take(3));
            // Both heroes have a free left hand: one button each, the Knight's first.
            Button[] buttons = popup.GetComponentsInChildren<Button>();
            Assert.Equal(new[] { "Equip on Knight", "Equip on Mage" }, buttons.Select(button => button.GetComponentInChildren<TextMeshProUGUI>().text));
            // Equipping on the Knight puts the wand in his left hand, empties the Mage's right
            // hand and closes the popup within the frame.
            buttons[0].onClick.Invoke();
            FrameLoop.RunFrame();
            Assert.Same(wand, knight.LeftHandWeapon);
            Assert.Null(mage.RightHandWeapon);
            Assert.True(popup == null);
        }

        [Fact]
        public void TheUpgradePreviewShowsTheCardThenItsNextLevel()
        {
            // Given only a card descriptor, the popup shows two card displays: the card and its
            // next level, named with a plus.
            var popup = Popup.CreateAndOpen(Resources.Load<UpgradeCardPreviewPopup>("Views/UI/UpgradeCardPreviewPopup"), new UpgradeCardPreviewPopup.Parameters { cardDescriptor = Resources.Load<CardDescriptor>("Cards/Strike") });
            FrameLoop.RunFrame();

            Assert.Equal(new[] { "Strike", "Strike+" }, popup.GetComponentsInChildren<CardDisplay>().Select(card => card.transform.Find("Name").GetComponent<TextMeshProUGUI>().text));
        }

        [Fact]
        public void TheCardDetailsShowTheCardAndMarkItDiscoveredOnceInTheGlobalSave()
        {
            // The discovered card is read from this manager's global save at the end of the test.
            var progression = new GameObject("Progression").AddComponent<ProgressionManager>();
            var knight = Place<Hero>("Knight", 0, 1);
            knight.DeckID = DeckID.Generate();
            CardInstance strike = GameManagers.GetManager<DecksManager>().AddCardToDeck(knight.DeckID, Resources.Load<CardDescriptor>("Cards/Strike"), CardInstanceType.PermanentCard);
            var shown = strike.gameObject.GetComponent<CardDisplay>();
            shown.Setup(strike);

            // The details are opened twice on the same display. Each time they show the same card
            // instance with a single Preview upgrade button.
            for (int i = 0; i < 2; i++)
            {
                var popup = Popup.CreateAndOpen(Resources.Load<CardDetailsPopup>("Views/UI/CardDetailsPopup"), new CardDetailsPopupParameters { cardDisplay = shown });
                Assert.Same(strike, popup.GetComponentInChildren<CardDisplay>().CardInstance);
                Assert.Equal(new[] { "Preview upgrade" }, popup.GetComponentsInChildren<Button>().Select(button => button.GetComponentInChildren<TextMeshProUGUI>().text));
                popup.Close();
            }

            // Two openings still list Strike only once among the discovered cards.
            Assert.Single(progression.GlobalSaveData.discoveredCards, "Strike");
        }

        [Fact]
        public void AClosedCharacterPanelNoLongerFollowsTheCharactersAttributes()
        {
            var knight = Place<Hero>("Knight", 0, 1);
            var panel = Object.Instantiate(Resources.Load<CharacterInformation>("Views/UI/CharacterInformation"));
            panel.DisplayCharacterInformation(knight, showStatsPanel: true);
            FrameLoop.RunFrame();
            var movement = panel.transform.Find("StatsPanel/MovementRange").GetComponent<LocalizeStringEvent>().StringReference;
            // After one frame the Knight's movement range reads 3.
            Assert.Equal("Movement: 3", movement.GetLocalizedString());

            Object.Destroy(panel.gameObject);
            FrameLoop.RunFrame();
            // The +2 movement modifier is added only after the panel has been destroyed and a
            // frame has run, so the stored string reference still yields 3.
            knight.GetComponent<AttributesComponent>().AddModifier(new ValueModifier(GlobalSettings.GameplayAttributes.movementRange, 2,
                ValueModifier.Operation.Add, Modifier.Target.CurrentValue, LifeSpan.Permanent, 1));

            // The destroyed display's text is left as it was.
            Assert.Equal("Movement: 3", movement.GetLocalizedString());
        }
    }
}
