/*
 * Covers debug tooling: the DebugGUIWindow life panel, the card effect debugger, the shader
 * warm-up at boot, GitUtils outside a repository, and camera auto-framing. GUIRecord stands in for
 * the IMGUI input and output: Click names the control to press, and Drawn holds the labels drawn,
 * read after a frame has run. SetField writes private instance fields by reflection to build a
 * card from parts of the Strike and to hand a target to the framing component.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Battle;
using CardEngine;
using CardEngine.CardCondition;
using CardEngine.CardEffect;
using CardEngine.Debugging;
using Cysharp.Threading.Tasks;
using DebugGUI;
using EVROLIN;
using EVROLIN.Navigation;
using EVROLIN.Save;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class DebugTests
    {
        /// <summary>
        /// The field is looked up on declaringType rather than on the target's runtime type,
        /// because GetField with NonPublic does not return private fields of base classes; for
        /// example, effectConditions is declared on CardEffectBase while the target is a Heal. A
        /// name that is not found gives null and throws.
        /// </summary>
        private static void SetField(object target, Type declaringType, string field, object value)
        {
            declaringType.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        [Fact]
        public void TheHealButtonOfALifePanelChosenInTheDebugWindowHealsTheCharacter()
        {
            FrameLoop.Reset();
            var knight = Object.Instantiate(Resources.Load<GameObject>("Views/Knight")).GetComponent<Hero>();
            // Seven damage: 2 to armor, 5 to life, so the panel reads 15/20 and armor 0.
            knight.LifeComponent.ApplyDamage(new DamageContext(7, null, null, DamageType.Weapon));
            new GameObject("Debug").AddComponent<DebugGUIWindow>();

            // The Knight and his preview copy (MentalRepresentation) each have a Life panel; the click picks the Knight's.
            GUIRecord.Click("LifeComponent");
            FrameLoop.RunFrame();
            Assert.Equal(new[] { "[LifeComponent]", "[LifeComponent]", "-- LifeComponent --", "Life: 15/20", "Armor: 0", "[Heal]", "[Kill]" }, GUIRecord.Drawn);

            GUIRecord.Click("Heal");
            FrameLoop.RunFrame();
            // Heal restores the full 20.
            Assert.Equal(20, knight.LifeComponent.Life);
        }

        [Fact]
        public void TheDebuggerShowsTheEntriesOfAPlayedCardWithItsTriggersAndItsFailedCondition()
        {
            FrameLoop.Reset();
            var scene = new GameObject("Managers");
            var decksManager = scene.AddComponent<DecksManager>();
            scene.AddComponent<CharactersManager>();
            scene.AddComponent<CollisionManager>();
            scene.AddComponent<PrefabPools>();
            scene.AddComponent<CardEffectDebugger>();
            scene.AddComponent<DebugGUIWindow>();
            // The Knight at (1, 1) and the Goblin at (2, 1) stand side by side, so the Strike's
            // effect has a valid target.
            var grid = Object.Instantiate(Resources.Load<GameObject>("Views/Battle")).GetComponent<NavigationGridComponentBase>();
            var battleManager = grid.GetComponentInChildren<BattleManager>();
            var knight = Object.Instantiate(Resources.Load<GameObject>("Views/Knight")).GetComponent<Hero>();
            var goblin = Object.Instantiate(Resources.Load<GameObject>("Views/Goblin")).GetComponent<Monster>();
            var strike = Resources.Load<CardDescriptor>("Cards/Strike");
            knight.DeckID = DeckID.Generate();
            decksManager.AddCardToDeck(knight.DeckID, strike, CardInstanceType.PermanentCard);
            knight.GetComponent<LocomotionComponent>().SnapToCell(grid.GetNavigationNode(new GridNodeID(1, 1)));
            goblin.GetComponent<LocomotionComponent>().SnapToCell(grid.GetNavigationNode(new GridNodeID(2, 1)));
            battleManager.StartBattle(new[] { knight }, new[] { goblin });
            Assert.True(FrameLoop.RunUntil(() => battleManager.IsInPhase(TurnPhase.HeroesTurn), 600));

            // A Strike with a heal that only runs without a target.
            var card = ScriptableObject.CreateInstance<CardDescriptor>();
            card.name = "GuardedStrike";
            var heal = new Heal();
            // With the Goblin as target, this condition fails, and the debugger records it as a
            // Heal entry.
            SetField(heal, typeof(CardEffectBase), "effectConditions", new List<IEffectCondition> { new HasNoTarget() });
            SetField(card, typeof(CardDescriptor), "cardUser", strike.CardUser);
            SetField(card, typeof(CardDescriptor), "cardTarget", strike.CardTarget);
            SetField(card, typeof(CardDescriptor), "cardEffects", new List<CardEffectBase> { strike.CardEffects[0], heal });

            // The cheat is on only around this one play, so the debugger holds a single context.
            SaveDataSingleton<GameSettings>.ActiveSave.cheats.cardEffectDebugger = true;
            UniTask<bool> play = new CardLogic(card).Play(knight, new TargetList(new Target(goblin)), battleManager);
            Assert.True(FrameLoop.RunUntil(() => play.Status != UniTaskStatus.Pending, 600));
            SaveDataSingleton<GameSettings>.ActiveSave.cheats.cardEffectDebugger = false;
            GUIRecord.Click("Card Effect Debugger");
            FrameLoop.RunFrame();

            List<string> drawn = GUIRecord.Drawn;
            Assert.Contains("Debug Context 1/1 [<<] [<] [>]", drawn);
            // Each text's first line index, -1 if missing; the indices must rise, so the entries
            // were drawn in this order.
            int[] order = new[] { "-- GuardedStrike: Knight", "[ApplyDamage] Begin Effect", "-- Unknown: Goblin",
                    "Trigger: OnCharacterTakeDamage", "[ApplyDamage] End Effect", "[Heal] Begin Effect", "[Heal] HasNoTarget", "[Heal] End Effect" }
                .Select(text => drawn.FindIndex(line => line.Contains(text))).ToArray();
            Assert.DoesNotContain(-1, order);
            Assert.Equal(order.OrderBy(i => i), order);
        }

        [Fact]
        public void TheShaderWarmUpAtBootCountsTheRecordedStatesDownTenAFrame()
        {
            FrameLoop.Reset();
            // The warmed count is static and can carry over from earlier tests, so only its
            // increase is checked.
            int warmed = GraphicsStateCollection.statesWarmedUp;
            FrameLoop.Boot();
            Assert.True(GraphicsStateAutoRecorder.IsWarmingUp);

            FrameLoop.RunFrame();
            Assert.Equal(warmed + 10, GraphicsStateCollection.statesWarmedUp);
            // Ten a frame gives 10, 10 and a last 5: the warm-up ends within two more frames at 25
            // more.
            Assert.True(FrameLoop.RunUntil(() => !GraphicsStateAutoRecorder.IsWarmingUp, 2));
            Assert.Equal(warmed + 25, GraphicsStateCollection.statesWarmedUp);
        }

        [Fact]
        public void GitUtilsGiveNoBranchAndNoCommitOutsideARepository()
        {
            string current = Directory.GetCurrentDirectory();
            try
            {
                // A fresh temporary folder is not inside any repository.
                Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
                Assert.Equal("", GitUtils.GetBranchName());
                Assert.Equal(0, GitUtils.GetChangelistCount());
            }
            finally
            {
                // The current directory is process-wide, so it is restored even if an assert
                // fails.
                Directory.SetCurrentDirectory(current);
            }
        }

        /// <summary>
        /// Frames an object standing on the origin whose renderer has that size; gives the camera's distance to the
        /// object's centre along its view, and its height.
        /// </summary>
        private static (float distance, float height) Frame(Vector3 size)
        {
            var target = new GameObject("Target");
            // The bounds are centred at half the height, so the object stands on the origin.
            target.AddComponent<Renderer>().bounds = new Bounds(new Vector3(0f, size.y / 2f, 0f), size);
            var cameraObject = new GameObject("Camera");
            // Components added to an inactive object do not run Awake or OnEnable, so the framing
            // only starts once its target is set and the object is activated.
            cameraObject.SetActive(false);
            cameraObject.AddComponent<Camera>();
            // The type is found by its assembly-qualified name; if it is not found, null is passed
            // and the test fails here.
            Component framing = cameraObject.AddComponent(Type.GetType("CameraAutoFramingComponent, CardEngine"));
            SetField(framing, framing.GetType(), "gameObjectToFrame", target);
            cameraObject.SetActive(true);
            Transform camera = cameraObject.transform;
            // The dot product measures the distance from the camera to the object's centre along
            // the camera's forward axis.
            return (Vector3.Dot(new Vector3(0f, size.y / 2f, 0f) - camera.position, camera.forward), camera.position.y);
        }

        [Fact]
        public void FramingFitsTheWidthOfAWideObjectRaisedInTheFrameAndTheHeightOfATallOne()
        {
            FrameLoop.Reset();
            (float distance, float height) wide = Frame(new Vector3(8f, 1f, 1f));
            (float distance, float height) tall = Frame(new Vector3(1f, 8f, 1f));

            // Half the width over the tangent of half the horizontal field: that of half the vertical 60 degrees times the 16:9 aspect.
            Assert.Equal(4f / (Mathf.Tan(30f * Mathf.Deg2Rad) * 16f / 9f), wide.distance, 3);
            // For the wide object, the camera sits above the centre at 0.5, so it looks down on
            // it.
            Assert.True(wide.height > 0.5f);
            // Half the height over the tangent of half the vertical field.
            Assert.Equal(4f / Mathf.Tan(30f * Mathf.Deg2Rad), tall.distance, 3);
            // For the tall object, the camera is level with the centre, at 8 / 2 = 4.
            Assert.Equal(4f, tall.height, 3);
        }
    }
}
