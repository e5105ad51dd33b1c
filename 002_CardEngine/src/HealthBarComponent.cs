/*
 * Links a pooled Healthbar from HealthbarManager to this character's LifeComponent and armor
 * attribute. ShowBar takes a bar and subscribes to damage, armor and death events. HideBar returns
 * the bar and unsubscribes. Both check assignedHealthbar, so repeated calls do nothing. Each
 * frame, Update works out visibility from the battle state and the show flags, then pushes the
 * remaining movement range as the bar's level. Destroying the component or dying hands the bar
 * back.
 */
using System;
using Battle;
using GameplayAttributes;
using EVROLIN;
using UltimateHealthbarKit;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.Serialization;

public class HealthBarComponent : MonoBehaviour
{
    [SerializeField] private bool showAlways = true;
    [SerializeField] private bool showWhenSelected;
    [SerializeField] private bool showWhenTargeted;
    private Healthbar assignedHealthbar;
    private LifeComponent lifeComponent;
    private Character character;
    private BattleManager battleManager;
    private AttributesComponent attributesComponent;
    private IntAttribute armorAttribute;

    /// <summary>
    /// Range keeps the inspector value at 0 or 1; it is passed to SetCustomIndex.
    /// </summary>
    [Range(0, 1)] public int healthBarColor;

    private void Start()
    {
        armorAttribute = GlobalSettings.GameplayAttributes.armor;
        attributesComponent = GetComponent<AttributesComponent>();
        if (assignedHealthbar == null)
        {
            // Without a LifeComponent, character stays unset and Update never acts, because it
            // checks character first.
            if (TryGetComponent(out lifeComponent))
            {
                character = GetComponent<Character>();

                if (showAlways)
                {
                    ShowBar();
                }
            }
        }

        battleManager = GameManagers.GetManager<BattleManager>();
    }

    private void OnDie()
    {
        HideBar();
    }

    /// <summary>
    /// The damage amount is unused; the bar is redrawn from current totals.
    /// </summary>
    private void OnDamage(int damage)
    {
        assignedHealthbar.SetHealth(lifeComponent.Life, lifeComponent.MaxLife);
    }

    private void OnArmorChange(AttributeDescriptor attribute)
    {
        // Armor is scaled against MaxLife, the same scale as health.
        assignedHealthbar.SetArmor(lifeComponent.Armor, lifeComponent.MaxLife);
    }

    private void ShowBar()
    {
        if (!assignedHealthbar)
        {
            assignedHealthbar = HealthbarManager.GetHealthbar(transform);
            assignedHealthbar.SetCustomIndex(healthBarColor);
            assignedHealthbar.SetHealth(lifeComponent.Life, lifeComponent.MaxLife);
            assignedHealthbar.SetArmor(lifeComponent.Armor, lifeComponent.MaxLife);
            lifeComponent.onDamage.AddListener(OnDamage);
            attributesComponent.AddCurrentValueChangedListener(armorAttribute, OnArmorChange);
            lifeComponent.onDie.AddListener(OnDie);
        }
    }

    private void HideBar()
    {
        if (assignedHealthbar)
        {
            HealthbarManager.ReturnHealthbar(assignedHealthbar);
            assignedHealthbar = null;
            lifeComponent.onDamage.RemoveListener(OnDamage);
            attributesComponent.RemoveCurrentValueChangedListener(armorAttribute, OnArmorChange);
            lifeComponent.onDie.RemoveListener(OnDie);
        }
    }

    private void Update()
    {
        if (character)
        {
            // Leaving battle (or having none) or dying hides the bar whatever the show flags say.
            if (battleManager && battleManager.IsInBattle() && !lifeComponent.IsDead())
            {
                // The flags are ORed together, then the phase and busy checks can force false. For
                // example, a selected character with showAlways off shows during the heroes' turn
                // only while the cards manager is idle.
                var shouldShow = showAlways;

                if (showWhenSelected && character.IsSelected())
                {
                    shouldShow = true;
                }

                if (showWhenTargeted && character.IsTargeted())
                {
                    shouldShow = true;
                }

                if (battleManager)
                {
                    if (!battleManager.IsInPhase(TurnPhase.HeroesTurn))
                    {
                        shouldShow = false;
                    }
                    else if (battleManager.CardsManager.IsBusy())
                    {
                        shouldShow = false;
                    }
                }

                if (shouldShow)
                {
                    ShowBar();
                }
                else
                {
                    HideBar();
                }
            }
            else
            {
                HideBar();
            }

            // The level follows MovementRangeLeft every frame while a bar is held.
            if (assignedHealthbar)
            {
                assignedHealthbar.SetLevel(character.MovementRangeLeft);
            }
        }
    }

    /// <summary>
    /// Returns the bar to the pool and drops its listeners when the object goes away.
    /// </summary>
    private void OnDestroy()
    {
        HideBar();
    }
}
